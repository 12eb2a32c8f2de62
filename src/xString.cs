using System.Text;

namespace AlsaVik
{
    public sealed class xString
    {
        public StringBuilder Builder = new StringBuilder();

        #region 연산자 오버로딩
        public static implicit operator string(xString Value)
        {
            return Value.Builder.ToString();
        }

        public static implicit operator xString(string Value)
        {
            return new xString(Value);
        }

        public static string ToString(params string[] Values)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var v in Values)
            {
                sb.Append(v);
            }

            return sb.ToString();
        }

        public static string ToString(params object[] Values)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var v in Values)
            {
                if (v == null)
                {
                    sb.Append("NULL");
                }
                else
                {
                    var type = v.GetType();
                    if (type == typeof(xString))
                    {
                        sb.Append(((xString)v).Builder.ToString());
                    }
                    else if (type == typeof(string))
                    {
                        sb.Append((string)v);
                    }
                    else if (type == typeof(char))
                    {
                        sb.Append((char)v);
                    }
                    else if (type == typeof(int))
                    {
                        sb.Append((int)v);
                    }
                    else if (type == typeof(uint))
                    {
                        sb.Append((uint)v);
                    }
                    else if (type == typeof(long))
                    {
                        sb.Append((long)v);
                    }
                    else if (type == typeof(ulong))
                    {
                        sb.Append((ulong)v);
                    }
                    else if (type == typeof(float))
                    {
                        sb.Append((float)v);
                    }
                    else if (type == typeof(double))
                    {
                        sb.Append((double)v);
                    }
                    else if (type == typeof(byte))
                    {
                        sb.Append((byte)v);
                    }
                    else if (type == typeof(short))
                    {
                        sb.Append((short)v);
                    }
                    else if (type == typeof(ushort))
                    {
                        sb.Append((ushort)v);
                    }
                    else
                    {
                        sb.Append(v);
                    }
                }
            }

            return sb.ToString();
        }
        #endregion

        #region 생성자
        public xString()
        {

        }

        public xString(params object[] Values)
        {
            Append(Values);
        }

        public xString(params int[] Values)
        {
            Append(Values);
        }

        public xString(params string[] Values)
        {
            Append(Values);
        }

        public xString(string Value)
        {
            Builder.Append(Value);
        }

        #endregion

        #region 메소드

        public void Clear()
        {
            Builder.Length = 0;
        }

        #region Append

        public void Append(string Value)
        {
            Builder.Append(Value);
        }

        public void Append(char Value)
        {
            Builder.Append(Value);
        }

        public void Append(byte Value)
        {
            Builder.Append(Value);
        }

        public void Append(short Value)
        {
            Builder.Append(Value);
        }

        public void Append(ushort Value)
        {
            Builder.Append(Value);
        }

        public void Append(int Value)
        {
            Builder.Append(Value);
        }

        public void Append(uint Value)
        {
            Builder.Append(Value);
        }

        public void Append(long Value)
        {
            Builder.Append(Value);
        }

        public void Append(ulong Value)
        {
            Builder.Append(Value);
        }

        public void Append(float Value)
        {
            Builder.Append(Value);
        }

        public void Append(double Value)
        {
            Builder.Append(Value);
        }

        public void Append(object Value)
        {
            Builder.Append(Value);
        }

        public void Append(params string[] Values)
        {
            foreach (string v in Values)
            {
                Builder.Append(v);
            }
        }

        public void Append(params int[] Values)
        {
            foreach (int v in Values)
            {
                Builder.Append(v);
            }
        }

        public void Append(params object[] Values)
        {
            foreach (var v in Values)
            {
                if (v == null)
                {
                    Builder.Append("NULL");
                }
                else
                {
                    var type = v.GetType();
                    if (type == typeof(xString))
                    {
                        Builder.Append(((xString)v).Builder.ToString());
                    }
                    else if (type == typeof(string))
                    {
                        Builder.Append((string)v);
                    }
                    else if (type == typeof(char))
                    {
                        Builder.Append((char)v);
                    }
                    else if (type == typeof(int))
                    {
                        Builder.Append((int)v);
                    }
                    else if (type == typeof(uint))
                    {
                        Builder.Append((uint)v);
                    }
                    else if (type == typeof(long))
                    {
                        Builder.Append((long)v);
                    }
                    else if (type == typeof(ulong))
                    {
                        Builder.Append((ulong)v);
                    }
                    else if (type == typeof(float))
                    {
                        Builder.Append((float)v);
                    }
                    else if (type == typeof(double))
                    {
                        Builder.Append((double)v);
                    }
                    else if (type == typeof(byte))
                    {
                        Builder.Append((byte)v);
                    }
                    else if (type == typeof(short))
                    {
                        Builder.Append((short)v);
                    }
                    else if (type == typeof(ushort))
                    {
                        Builder.Append((ushort)v);
                    }
                    else
                    {
                        Builder.Append(v);
                    }
                }
            }
        }
        #endregion

        #endregion
    }
}
