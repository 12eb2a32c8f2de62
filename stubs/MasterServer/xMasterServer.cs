/*
 * Stand-in for the master web server (server/GameServer.php), which is not here (a game's server
 * is not rebuilt). A console program on localhost that answers POST <Uri>/server/GameServer.php
 * for every action xMasterClient sends, in the form it parses: an xWebClient.eResultCode value,
 * then ';'-separated fields, in one write. Its state lives in memory, seeded at start:
 *
 *   MasterServer [port] [--game-port N]     (port 8080, game server localhost:12345 by default)
 *
 *   admin password  admin1234
 *   account 1001    alice@alsavik.test / secret, two characters (5001, 5002)
 *   game server 1   localhost:<game port>
 *
 * AD checks the password and hands out a fresh 32-character signature; the other player calls
 * decrypt "stream" with xMasterClient's CryptIV and the signature of account "c". The admin calls
 * (ZT1-ZT5, AE8) check admin_pass.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using AlsaVik;
using R = AlsaVik.xWebClient.eResultCode;

namespace MasterServer
{
    public class xMasterServer
    {
        public const string CRYPT_IV = "20120420130812FD";
        public const string ADMIN_PASS = "admin1234";

        public class xServer
        {
            public byte ServerID = 1;
            public string Name = "알사빅-1";
            public ushort Port;
            public ushort MaxUser = 500;
            public ushort CurrUser = 0;
            public string StartTime = "";
        }

        public class xPack
        {
            public ulong PackID;
            public List<uint[]> Items = new List<uint[]>(); // InfoID, Count
            public ulong Coin;
        }

        private readonly object m_lock = new object();
        private readonly string m_email = "alice@alsavik.test";
        private readonly string m_password = "secret";
        private readonly xUserAccount m_account = new xUserAccount();
        private readonly xServer m_server = new xServer();
        private readonly Dictionary<ulong, xPack> m_packs = new Dictionary<ulong, xPack>();
        private ulong m_pack_id = 0;
        private ulong m_item_id = 70010;
        private string m_notice_time = xTime.GmtNow_ToString();
        private string m_notice = "서버 점검 안내";

        public xMasterServer(ushort game_port)
        {
            m_server.Port = game_port;

            m_account.AccountID = 1001;
            m_account.Access = 1;
            m_account.Cash = 500;
            m_account.MaxChar = 3;
            m_account.Music = 0.8m;
            m_account.Sound = 0.5m;
            m_account.Graphic = 1m;
            m_account.Age = 20;
            m_account.Signature = null;

            xUserCharacter alsa = new xUserCharacter(5001, "알사");
            alsa.ItemInfoID = 101;
            alsa.Exp = 2000;
            alsa.Coin = 1200;
            alsa.StageID = 1;
            alsa.InvenSize = 30;
            alsa.MaxHP = 120.5f;
            alsa.MaxMP = 60.25f;
            alsa.Hair = 2;
            alsa.Face = 3;
            alsa.Equip[0] = 1;
            alsa.HotSlot[0] = 101;
            alsa.SkillPoint = 3;
            alsa.TrainEndTime = alsa.MakeEndTime = alsa.DCoinSec = DateTime.UtcNow.Date;
            alsa.DungeonCoin = 10;
            alsa.Inven[0] = new xUserItem { ItemID = 70001, ItemInfoID = 20001, Count = 1, Slot = 0, Upgrade = 2 };
            alsa.Inven[1] = new xUserItem { ItemID = 70002, ItemInfoID = 30005, Count = 5, Slot = 1 };
            alsa.Skill[101] = new xUserSkill { RefID = 101 };
            alsa.Skill[102] = new xUserSkill { RefID = 102 };
            alsa.Quest[1] = new xUserQuest { RefID = 1, State = 1, EndCount1 = 3 };
            alsa.Stage[1] = new xUserStage { RefID = 1 };
            alsa.Stage[2] = new xUserStage { RefID = 2 };
            alsa.Buff.Add(new xUserBuff { Type = 1, EndTime = DateTime.UtcNow.Date.AddDays(1) });
            m_account.Characters[alsa.CharID] = alsa;
            m_account.Characters[5002] = new xUserCharacter(5002, "bob");
        }

        public static int Main(string[] args)
        {
            ushort port = 8080, game_port = 12345;
            for (int i = 0; i < args.Length; ++i)
            {
                if (args[i] == "--game-port")
                    game_port = ushort.Parse(args[++i]);
                else
                    port = ushort.Parse(args[i]);
            }

            xMasterServer server = new xMasterServer(game_port);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("MasterServer listening on http://localhost:" + port + ", game server localhost:" + game_port);

            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => server.Serve(client)) { IsBackground = true }.Start();
            }
        }

        #region HTTP
        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    string head = ReadHead(stream);
                    string[] lines = head.Split("\r\n");
                    string[] request = lines[0].Split(' ');
                    string length = lines.FirstOrDefault(l => l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase));
                    if (lines.Any(l => l.Equals("Expect: 100-continue", StringComparison.OrdinalIgnoreCase)))
                        stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));

                    byte[] body = new byte[length == null ? 0 : int.Parse(length.Substring(15).Trim())];
                    for (int offset = 0; offset < body.Length;)
                        offset += stream.Read(body, offset, body.Length - offset);

                    string reply;
                    int status = 200;
                    if (request[0] != "POST" || request[1].EndsWith("/server/GameServer.php") == false)
                    {
                        status = 404;
                        reply = "not found";
                    }
                    else
                    {
                        NameValueCollection form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
                        lock (m_lock)
                            reply = Answer(form);
                        Console.WriteLine("POST " + (form["a"] ?? "stream") + " c=" + form["c"] + " -> " + reply);
                    }

                    byte[] data = Encoding.UTF8.GetBytes(reply);
                    byte[] head_bytes = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head_bytes.Concat(data).ToArray());
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("serve: " + e.Message);
                }
            }
        }

        private static string ReadHead(NetworkStream stream)
        {
            StringBuilder head = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                head.Append((char)b);
                if (head.Length >= 4 && head.ToString(head.Length - 4, 4) == "\r\n\r\n")
                    return head.ToString(0, head.Length - 4);
            }

            throw new Exception("closed before the header ended");
        }
        #endregion

        #region 응답
        private static string Reply(R code, params object[] fields)
        {
            return string.Join(xWebClient.SPLITER, new object[] { (int)code }.Concat(fields));
        }

        public string Answer(NameValueCollection form)
        {
            string action = form["a"];
            if (action != null && action.StartsWith("Z") || action == "AE8")
            {
                if (form["admin_pass"] != ADMIN_PASS)
                    return Reply(R.LowAccess);
                return AnswerAdmin(action, form);
            }
            if (action == "AD")
            {
                if (form["e"] != m_email || form["f"] != m_password)
                    return Reply(R.Failed);

                byte[] random = RandomNumberGenerator.GetBytes(16);
                m_account.Signature = Convert.ToHexString(random);
                return Reply(R.Success, m_account.AccountID, m_account.Signature, m_account.Age, "localhost");
            }

            // 플레이어 요청 : stream = 암호화된 "a=XX;e=..;"
            if (form["c"] != m_account.AccountID.ToString() || string.IsNullOrEmpty(m_account.Signature) || form["stream"] == null)
                return Reply(R.Logout);

            Dictionary<string, string> p = new Dictionary<string, string>();
            try
            {
                foreach (string pair in xCryptogram.DecryptString(form["stream"], CRYPT_IV, m_account.Signature).Split(';', StringSplitOptions.RemoveEmptyEntries))
                    p[pair.Substring(0, pair.IndexOf('='))] = pair.Substring(pair.IndexOf('=') + 1);
            }
            catch (Exception)
            {
                return Reply(R.Logout);
            }

            return AnswerPlayer(p);
        }

        private string AnswerAdmin(string action, NameValueCollection form)
        {
            switch (action)
            {
                case "ZT1":
                    if (form["f"] != m_server.ServerID.ToString())
                        return Reply(R.ParamError);
                    return Reply(R.Success, m_server.StartTime.Length > 0 ? 1 : 0, m_server.Port, m_server.MaxUser);
                case "ZT2":
                    if (form["g"] == "start_time")
                        m_server.StartTime = form["h"].Trim('"');
                    else if (form["g"] == "curr_user")
                        m_server.CurrUser = ushort.Parse(form["h"]);
                    else
                        return Reply(R.ParamError);
                    return Reply(R.Success);
                case "ZT3":
                    if (form["f"] == m_notice_time)
                        return Reply(R.DBError);
                    return Reply(R.Success, m_notice_time, m_notice);
                case "ZT4":
                    Console.WriteLine("LOG server " + form["f"] + ": " + form["g"]);
                    return Reply(R.Success);
                case "ZT5":
                    if (m_server.StartTime.Length == 0)
                        return Reply(R.Success, 0);
                    return Reply(R.Success, 1, "localhost", m_server.Port);
                case "AE8":
                    if (form["e"].Split(',').Contains(m_account.AccountID.ToString()))
                        m_account.Signature = null;
                    return Reply(R.Success);
            }

            return Reply(R.ParamError);
        }

        private static string Items(xUserCharacter c)
        {
            return string.Join(";", c.Inven.Values.Select(item => string.Join(";", item.ItemID, item.ItemInfoID, item.Count, 0, item.Slot, item.Upgrade)).Prepend(c.Inven.Count.ToString()).Prepend(c.Equip.Count(e => e != 0).ToString()));
        }

        private string AnswerPlayer(Dictionary<string, string> p)
        {
            xUserCharacter c = m_account.ActiveChar;
            switch (p["a"])
            {
                case "AF":
                    return Reply(R.Success, m_account.AccountID, m_account.Access, m_account.Cash, m_account.MaxChar, m_account.Music, m_account.Sound, m_account.Graphic);
                case "AL":
                    return Reply(R.Success, 1, m_server.ServerID, m_server.Name, "localhost", m_server.Port, m_server.MaxUser, m_server.CurrUser);
                case "AH":
                    return Reply(R.Success, new object[] { xTime.GmtNow_ToString(), m_account.Characters.Count }.Concat(m_account.Characters.Values.Select(ch =>
                        string.Join(";", new object[] { ch.CharID, ch.ItemInfoID, ch.CharName, ch.Exp, ch.Hair, ch.Face }.Concat(ch.Equip.Cast<object>())) + ";" + Items(ch))).ToArray());
                case "AI":
                    if (m_account.Characters.TryGetValue(ulong.Parse(p["e"]), out c) == false)
                        return Reply(R.ParamError);
                    m_account.ActiveCharID = c.CharID;
                    return Reply(R.Success, new object[] { c.CharID, c.ItemInfoID, c.CharName, c.Exp, c.Coin, c.StageID, c.InvenSize, c.MaxHP, c.MaxMP, c.Hair, c.Face }
                        .Concat(c.Equip.Cast<object>()).Concat(c.HotSlot.Cast<object>())
                        .Concat(new object[] { c.SkillPoint, c.TrainSkill, xTime.TimeToString(c.TrainEndTime), c.MakeItem, xTime.TimeToString(c.MakeEndTime), c.DungeonCoin, xTime.TimeToString(c.DCoinSec), Items(c), c.Coin, c.SkillPoint, 0, c.Skill.Count })
                        .Concat(c.Skill.Keys.Cast<object>()).Concat(new object[] { 0, 0, c.Quest.Count })
                        .Concat(c.Quest.Values.SelectMany(q => new object[] { q.RefID, q.State, q.EndCount1, q.EndCount2, q.EndCount3 }))
                        .Concat(new object[] { 0, 0, c.Stage.Count }).Concat(c.Stage.Keys.Cast<object>())
                        .Concat(new object[] { c.Buff.Count }).Concat(c.Buff.SelectMany(b => new object[] { b.Type, xTime.TimeToString(b.EndTime) })).ToArray());
                case "BA":
                    if (m_account.Characters.ContainsKey(ulong.Parse(p["e"])) == false)
                        return Reply(R.ParamError);
                    m_account.ActiveCharID = ulong.Parse(p["e"]);
                    return Reply(R.Success);
                case "BB":
                    m_account.ActiveCharID = 0;
                    return Reply(R.Success);
            }

            // 이하 선택된 캐릭터 필요
            if (c == null)
                return Reply(R.ParamError);

            switch (p["a"])
            {
                case "CA":
                    c.StageID = int.Parse(p["e"]);
                    return Reply(R.Success);
                case "CB":
                    c.StageID = 0;
                    return Reply(R.Success);
                case "EE":
                    {
                        xPack pack = new xPack { PackID = ++m_pack_id, Coin = 50 };
                        pack.Items.Add(new uint[] { 90006, 1 });
                        pack.Items.Add(new uint[] { 20002, 1 });
                        m_packs[pack.PackID] = pack;
                        return Reply(R.Success, p["e"], pack.PackID, 2);
                    }
                case "DD":
                    {
                        c.Exp += 100;
                        bool quest = p["f"] == "1" && c.Quest.Count > 0;
                        xUserQuest q = quest ? c.Quest.Values.First() : null;
                        if (quest)
                            q.EndCount1++;
                        return Reply(R.Success, new object[] { 1, c.Exp, quest ? 1 : 0 }.Concat(quest ? new object[] { q.RefID, q.EndCount1, q.EndCount2, q.EndCount3 } : new object[0]).ToArray());
                    }
                case "EA":
                    {
                        xPack pack;
                        if (m_packs.Remove(ulong.Parse(p["e"]), out pack) == false)
                            return Reply(R.NotFoundItem);
                        foreach (uint[] item in pack.Items)
                        {
                            ushort slot = 0;
                            while (c.Inven.ContainsKey(slot))
                                ++slot;
                            c.Inven[slot] = new xUserItem { ItemID = ++m_item_id, ItemInfoID = item[0], Count = item[1], Slot = slot };
                        }
                        c.Coin += pack.Coin;
                        return Reply(R.Success, new object[] { pack.PackID, pack.Items.Count }.Concat(pack.Items.SelectMany(i => new object[] { i[0], i[1] })).Concat(new object[] { c.Coin, pack.Coin }).ToArray());
                    }
                case "ED":
                    {
                        xUserItem item;
                        if (c.Inven.TryGetValue(ushort.Parse(p["e"]), out item) == false)
                            return Reply(R.NotFoundItem);
                        uint count = Math.Min(uint.Parse(p["f"]), item.Count);
                        item.Count -= count;
                        if (item.Count == 0)
                            c.Inven.Remove(item.Slot);
                        ulong price = 10ul * count;
                        c.Coin += price;
                        return Reply(R.Success, c.Coin, price, item.Count, item.Slot);
                    }
            }

            return Reply(R.ParamError);
        }
        #endregion
    }
}
