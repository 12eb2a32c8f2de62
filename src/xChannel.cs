/*
 * Groups clients under a byte channel id, keeping them in the inherited Children collection keyed
 * by ClientID. Adding a client links it back to the channel through its Channel and ChannelID
 * fields, and removing it clears those links and drops the entry.
 */
using System.Collections.Generic;

namespace AlsaVik
{
    public class xChannel : xEntity
    {
        private static byte sChannelID = 0;
        public byte ChannelID;

        public const byte MAX_CHANNEL_ID = 128;
        public const byte MAX_CHANNEL = 128;
        public const ushort MAX_CHANNEL_USER = 10000;
        public const ushort MAX_USER = 10000;

        public static ushort MaxUser = 10000;

        /// <summary>
        /// Pre-increments a shared static counter under the lock, so the first read returns 1 and
        /// each later read returns the next value.
        /// </summary>
        protected static byte UniqueChannelID
        {
            get
            {
                lock (sLock)
                {
                    return ++sChannelID;
                }
            }
        }

        public xChannel(byte channel_id)
        {
            this.ChannelID = channel_id;
        }

        public bool AddClient(xClient Client)
        {
            // The client's back-links are set only when Children.Add reports success.
            if (this.Children.Add(Client.ClientID, Client))
            {
                Client.Channel = this;
                Client.ChannelID = ChannelID;
                return true;
            }

            return false;
        }

        public bool RemoveClient(xClient Client)
        {
            Client.Channel = null;
            Client.ChannelID = 0;
            return this.Children.Remove(Client.ClientID);
        }

        public xClient GetClient(uint ClientID)
        {
            return (xClient)this.Children[ClientID];
        }
    }
}
