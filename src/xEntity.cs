using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace AlsaVik
{
    // 엔진의 가장 기초가 되는 객체.
    // 엔진의 모든 객체는 xEntity를 상속 받는다고 생각하고 만들어졌습니다.

    // 서로간에 계층구조 (자식 리스트를 가짐)
    // 객체 id, name, 부모
    // 스레드 세이프 ID와 Lock(DeadLock을 위해 CallStack Trace)
    public class xEntity : xObject
    {
        #region 정의
        private const Int32 MAX_PROCESS_TIMEOUT = 1 * 1000 * 1000;

        public const uint MAX_ID = uint.MaxValue;
        public const uint NULL_ID = uint.MinValue;

        #region ID 큐
        private static uint sUniqueID = 0;
        protected static object sLock = new object();
        protected static uint UniqueID
        {
            get
            {
                // 스레드 세이프 ID
                lock (sLock)
                {
                    return ++sUniqueID;
                }
            }
        }
        #endregion

        public bool Enable;

        // 식별자
        // ID는 의미상으로 Manager에서 주로 사용
        // UniqueID는 관리상 ID를 부여할때 사용
        public uint ID;

        // 객체의 이름
        public string Name;
        #endregion

        #region 속성
        // 부모
        public Object Parent { get; protected set; }

        // 자식 (리스트)
        public xDictionary<uint, xObject> Children { get; private set; }
        #endregion

        #region 생성자
        public xEntity()
        {
            ID = UniqueID;
            Name = GetType().Name;
            Children = new xDictionary<uint, xObject>();
        }

        public xEntity(string Name)
        {
            ID = UniqueID;
            this.Name = Name;
            Children = new xDictionary<uint, xObject>();
        }
        #endregion

        #region Lock / Unlock

        private static Dictionary<int, Stack<String>> sLockStack = new Dictionary<int, Stack<String>>();
        public static bool UseTraceDeadLock = false;

        #region Lock
        public static bool Lock(System.Object LockObject)
        {
            var sbLock = xTime.Now();

            try
            {
                if (UseTraceDeadLock == false)
                {
                    Monitor.Enter(LockObject);
                    return true;
                }

                lock (sLockStack)
                {
                    var threadID = Thread.CurrentThread.ManagedThreadId;
                    if (sLockStack.ContainsKey(threadID) == false)
                    {
                        sLockStack[threadID] = new Stack<string>();
                    }

                    var s = sLockStack[threadID];

                    s.Push(xString.ToString(threadID.ToString("d05"), "| Lock(", LockObject.GetType().Name, ") <= ", xDebug.CallFunctionPos(2, true)));
                }

                // 60초내에 보장못받을시 데드락
                if (Monitor.TryEnter(LockObject, 60000) == false)
                {
                    lock (sLockStack)
                    {
                        string DeadLockLogFileName = "DeadLock.log";

                        xConsole.WriteColor("DeadLock ", ConsoleColor.Red, ConsoleColor.Black); // 콘솔창에 붉은색으로 DeadLock을 출력한다.
                        xDebug.Dump("DeadLock [" + xTime.GmtNow_ToString() + "]", DeadLockLogFileName, null);

                        if (sLockStack.Count > 0)
                        {
                            foreach (var s in sLockStack.Values)
                            {
                                while (s.Count > 0)
                                {
                                    var d = s.Pop();

                                    xConsole.WriteColor(d, ConsoleColor.Red, ConsoleColor.Black); // 콘솔창에 붉은색으로 DeadLock을 출력한다.
                                    xDebug.Dump(d, DeadLockLogFileName, null);
                                }
                            }
                        }

                        // 영원히 빠져나가지 않는다.
                        Thread.Sleep(-1);
                    }
                }

                return true;
            }
            finally
            {
                if (xSlowMonitor.Enable == true)
                {
                    var sbLockLease = xTime.Now() - sbLock;
                }
            }
        }
        #endregion

        #region Unlock
        public static bool Unlock(System.Object LockObject, bool IsLock = true)
        {
            if (IsLock == true)
            {
                try
                {
                    if (UseTraceDeadLock == true)
                    {
                        lock (sLockStack)
                        {
                            var threadID = Thread.CurrentThread.ManagedThreadId;
                            var s = sLockStack[threadID];
                            var d = s.Pop();

                            if (s.Count == 0)
                            {
                                sLockStack.Remove(threadID);
                            }
                        }
                    }

                    Monitor.Exit(LockObject);
                }
                catch (Exception ex)
                {
                    xConsole.WriteColor("error : Unlock=" + LockObject + ":" + ex, ConsoleColor.Red, ConsoleColor.Black); // 콘솔창에 붉은색으로 오류를 출력한다.
                }
            }

            return false;
        }
        #endregion

        #endregion
    }
}
