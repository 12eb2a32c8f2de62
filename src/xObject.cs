using System.Reflection;
using System.Text;

namespace AlsaVik
{
    public class xObject
    {
        #region 엔진 버전
        public static string ENGINE_VERSION
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public static string VERSION
        {
            get
            {
                return System.Reflection.Assembly.GetCallingAssembly().GetName().Version.ToString();
            }
        }
        #endregion

        #region Debug

        #region 문자열
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(this.GetType().Name);
            sb.Append("{");

            int fcount = 0;
            FieldInfo[] fs = this.GetType().GetFields();
            foreach (var f in fs)
            {
                if (f.IsStatic == false && f.IsLiteral == false)
                {
                    if (fcount > 0)
                        sb.Append(",");

                    sb.Append(f.Name);
                    sb.Append('=');
                    sb.Append(f.GetValue(this));

                    fcount++;
                }
            }

            sb.Append("}");

            return sb.ToString();
        }
        #endregion

        #region Log
        public virtual void Log(params object[] Values)
        {
            xDebug.Log(string.Format("{0} > {1}", xTime.GmtNow_ToString(), ValueToString(Values)));
        }
        #endregion

        #region Print
        public virtual void Print(params object[] Values)
        {
            xConsole.WriteColor(string.Format("{0} > {1}", xTime.GmtNow_ToString(), ValueToString(Values)), System.ConsoleColor.White, System.ConsoleColor.Black);
        }
        #endregion

        #region Warning
        public virtual void Warning(params object[] Values)
        {
            xConsole.WriteColor(string.Format("{0} > {1}", xTime.GmtNow_ToString(), ValueToString(Values)), System.ConsoleColor.DarkYellow, System.ConsoleColor.Black);
        }
        #endregion

        #region Error
        public virtual void Error(params object[] Values)
        {
            xConsole.WriteColor(string.Format("{0}|{1} > {2}", xTime.GmtNow_ToString(), xDebug.CallFunctionPos(2), ValueToString(Values)), System.ConsoleColor.Red, System.ConsoleColor.Black);
        }
        #endregion

        #region ValueToString
        public static string ValueToString(params object[] Values)
        {
            int i = 0;
            StringBuilder builder = new StringBuilder();
            foreach (var v in Values)
            {
                if (i > 0)
                    builder.Append('|');
                
                builder.Append(v);
                
                i++;
            }

            return builder.ToString();
        }
        #endregion
        #endregion
    }
}
