/*
 * Posts form values to a web endpoint and parses a reply whose fields are separated by ';'. The
 * first field is an integer result code, stored in Result as eResultCode. One overload goes
 * through xHttpClient.Request over TCP and retries on failure. The other uses
 * WebClient.UploadValues while holding xEntity's lock on this instance. Both keep the raw reply in
 * RecvData and its UTF-8 byte size in LastRecvBytes.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;      

namespace AlsaVik
{
    public class xWebClient : xHttpClient
    {
        public enum eResultCode
        {
            Success = 1,
            UnknownError = 0,
            DBError = -2,
            Logout = -3,
            LowAccess = -4,
            TimeOver = -5,
            LowCoin = -6,
            LowCash = -7,
            LowEnergy = -8,
            LowLevel = -9,
            LowSlot = -10,
            Failed = -11,
            Destroy = -12,
            TimeWait = -13,
            NotFoundItem = -14,
            SystemDown = -15,
            CacheError = -16,
            ParamError = -1000,
        }

        public const char SPLITER = ';';

        public eResultCode Result { get; set; }
        public string RecvData;

        public int LastRecvBytes { get; private set; }

        /// <summary>
        /// Result is reset to UnknownError first, so it stays that way if the call fails. Any
        /// exception, including a non-numeric first field from an empty reply, triggers a retry
        /// after 10 ms. Retry goes 0, 1, 2, giving three attempts before the last exception is
        /// rethrown.
        /// </summary>
        protected string[] GetPostRequest(string Host, ushort Port, string Uri, System.Collections.Specialized.NameValueCollection Params, int Retry = 0)
        {
            try 
            {
                Result = eResultCode.UnknownError;

                RecvData = AlsaVik.xHttpClient.Request(Host, Port, "POST", Uri, Params);

                string[] recv = RecvData.Split(SPLITER);
                LastRecvBytes = Encoding.UTF8.GetByteCount(RecvData);

                int result_code = 0;
                // For a reply of "1;abc", recv is "1" and "abc", and Result becomes Success.
                if (!int.TryParse(recv[0], out result_code))
                    throw new WebException("xWebClient.GetPostRequest.RecvData=" + RecvData);

                Result = (eResultCode)result_code;
                return recv;
            }
            catch(Exception ex)
            {
                if (Retry < 2)
                {
                    System.Threading.Thread.Sleep(10);
                    return GetPostRequest(Host, Port, Uri, Params, ++Retry);
                    
                }
                else
                    throw ex;
            }
        }

        /// <summary>
        /// Holds xEntity.Lock on this instance for the whole call, and the finally block releases
        /// it. This overload makes no retries.
        /// </summary>
        protected string[] GetPostRequest(string address, System.Collections.Specialized.NameValueCollection values)
        {
            xEntity.Lock(this);

            try
            {
                using (WebClient client = new WebClient())
                {
                    Result = eResultCode.UnknownError;

                    byte[] recv_bytes = client.UploadValues(address, values);
                    UTF8Encoding encoding = new UTF8Encoding();
                    RecvData = encoding.GetString(recv_bytes);

                    string[] recv = RecvData.Split(SPLITER);
                    LastRecvBytes = recv_bytes.Length;

                    int result_code = 0;
                    if (!int.TryParse(recv[0], out result_code))
                        throw new Exception("xWebClient.GetPostRequest.RecvData=" + RecvData);

                    Result = (eResultCode)result_code;
                    return recv;
                }
            }
            catch (WebException ex)
            {
                throw ex;
            }
            finally
            {
                xEntity.Unlock(this, true);
            }
        }
    }
}
