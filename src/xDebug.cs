using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace AlsaVik
{
    // 디버그 로그 (파일)
    public class xDebug
    {
        // 로그 파일
        public const string LOG_FILE_NAME = "debug.log";

        private static object sLock = new object();

        #region Log
        public static void Log(string message)
        {
            Dump(message, LOG_FILE_NAME, null);
        }
        #endregion

        #region Dump
        // 파일에 한줄 추가 (예외가 있으면 다음 줄에)
        public static void Dump(string message, string file_name, Exception ex)
        {
            lock (sLock)
            {
                using (StreamWriter writer = new StreamWriter(file_name, true, Encoding.UTF8))
                {
                    writer.WriteLine(message);
                    if (ex != null)
                        writer.WriteLine(ex);
                }
            }
        }
        #endregion

        #region CallFunctionPos
        // depth 단계 위의 호출 함수 (Type::Method, 파일:줄)
        public static string CallFunctionPos(int depth, bool file_info = false)
        {
            StackFrame[] frames = new StackTrace(file_info).GetFrames();
            if (depth < 0 || depth >= frames.Length)
                return "";

            StackFrame frame = frames[depth];
            string pos = frame.GetMethod().ReflectedType.Name + "::" + frame.GetMethod().Name;
            if (file_info == true)
                pos += "(" + frame.GetFileName() + ":" + frame.GetFileLineNumber() + ")";

            return pos;
        }
        #endregion
    }
}
