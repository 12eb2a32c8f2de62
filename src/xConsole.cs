/*
 * Sends log text to the Unity console under a shared lock object. WriteColor turns red into an
 * ERROR prefix and yellow shades into a WARNING prefix. Any failure while logging is swallowed,
 * except a thread abort, which is rethrown so the aborting thread still stops.
 */
using System;
using System.Threading;

namespace AlsaVik
{
    public class xConsole
    {
        static xObject sLock = new xObject();

        public static void Write(string message)
        {
            xEntity.Lock(sLock);
            try
            {
                UnityEngine.Debug.Log(message);
            }
            catch (System.Threading.ThreadAbortException e)
            {
                throw e;
            }
            catch
            {
            }
            finally
            {
                xEntity.Unlock(sLock, true);
            }
        }

        /// <summary>
        /// Only the foreground colour chooses the prefix: Red with message "x" logs "ERROR : x",
        /// while Green logs "x" unchanged.
        /// </summary>
        public static void WriteColor(string message, ConsoleColor fcolor, ConsoleColor bcolor = ConsoleColor.Black)
        {
            Monitor.Enter(sLock);
            try
            {
                switch (fcolor)
                {
                    case ConsoleColor.Red:
                        {
                            UnityEngine.Debug.Log("ERROR : " + message);
                            break;
                        }

                    case ConsoleColor.Yellow:
                    case ConsoleColor.DarkYellow:
                        {
                            UnityEngine.Debug.Log("WARNING : " + message);
                            break;
                        }

                    default:
                        UnityEngine.Debug.Log(message);
                        break;
                }
            }
            catch (System.Threading.ThreadAbortException e)
            {
                throw e;
            }
            catch
            {
            }
            finally
            {
                // Releasing the lock in finally keeps sLock from staying held after an exception
                // is swallowed or rethrown.
                Monitor.Exit(sLock);
            }
        }

        /// <summary>
        /// Reads from standard console input rather than through Unity.
        /// </summary>
        public static string ReadLine()
        {
            return Console.ReadLine();
        }
    }
}
