/*
 * Talks to a web master server by HTTP POST at Uri + "/server/GameServer.php" and keeps the
 * results in this object. Each request method builds a NameValueCollection, sends it through
 * GetPostRequest, and fails on a null reply or on any Result other than Success. On success it
 * reads the returned string array from index 1 with a running cursor and writes the fields into
 * its own state. Admin calls (ZT1–ZT5, AE8) send AdminPassword in plain fields. Player calls put
 * "key=value;" text into an encrypted "stream" field, with CryptIV and UserAccount.Signature, and
 * send the account ID in clear as "c". So Login must succeed before any encrypted call,
 * GetCharacters before GetCharacter, and CreateMonster before the PickupItem that uses its pack.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace AlsaVik
{
  /// <summary>
  /// Holds the request settings (Host, Port, Uri, CryptIV, admin credentials) together with the
  /// data parsed from replies, so later calls rely on what earlier calls stored. Host is not fixed:
  /// Login replaces it with a value from its reply.
  /// </summary>
  public class xMasterClient : xWebClient
  {
    /// <summary>
    /// Passed as the IV argument to xCryptogram.EncryptString for every stream-encrypted request;
    /// the key argument there is UserAccount.Signature.
    /// </summary>
    public string CryptIV;
    public string Host;
    public ushort Port;
    /// <summary>
    /// Prefix placed before "/server/GameServer.php"; for example, Uri "/game" gives the path
    /// "/game/server/GameServer.php".
    /// </summary>
    public string Uri;

    /// <summary>
    /// Admin requests send this twice, as "admin_pass" and as "e". Logouts sends it only as
    /// "admin_pass" and uses "e" for the account list.
    /// </summary>
    public string AdminPassword;
    public string GameServerID;
    /// <summary>
    /// These three are filled by GetGameServerInfo from reply fields 1–3 and stay 0 until that call
    /// succeeds.
    /// </summary>
    public int GameServerActive;
    public ushort GameServerPort;
    public ushort GameServerMaxUser;
    /// <summary>
    /// Keyed by "address:port", so a reply that lists the same address and port twice keeps one
    /// entry. The code reads and writes it only between xEntity.Lock and xEntity.Unlock.
    /// </summary>
    private Dictionary<string, ServerInfo> ActiveGameServers;

    /// <summary>
    /// Seconds from the server time in the GetCharacters reply to the local UTC time taken just
    /// before that request. For example, local 12:00:10 and server 12:00:04 give 6; the value is
    /// positive when the local clock is ahead.
    /// </summary>
    public double DistanceTime;
    public xUserAccount UserAccount;
    /// <summary>
    /// Keyed by the byte server ID and rebuilt from scratch by each successful GetGameServers call.
    /// </summary>
    public Dictionary<byte, xSysGameServer> GameServers;
    /// <summary>
    /// CreateMonster adds packs here by PackID, and PickupItem removes the pack it picks up.
    /// </summary>
    public Dictionary<ulong, xDropItemPack> DropItemPacks;
    public Dictionary<uint, xItemInfo> ItemInfo;
    /// <summary>
    /// Never filled in this class. CreateMonster only attaches drop packs to monsters already
    /// stored here under the index the reply names.
    /// </summary>
    public Dictionary<ushort, xMonster> Monsters;

    public xMasterClient()
    {
      // Every encrypted stream depends on this value, so changing it changes every request body
      // the client produces.
      CryptIV = "20120420130812FD";
      GameServerActive = 0;
      GameServerPort = 0;
      GameServerMaxUser = 0;
      ActiveGameServers = new Dictionary<string, ServerInfo>();
      UserAccount = new xUserAccount();      
      GameServers = new Dictionary<byte, xSysGameServer>();
      DropItemPacks = new Dictionary<ulong, xDropItemPack>();
      
      DistanceTime = 0;

      ItemInfo = new Dictionary<uint, xItemInfo>();
      // Preloads IDs 90001–90004 and 90006–90009, all with the same extra arguments 1 and 2. No
      // entry for 90005 is added, so a lookup of that ID finds nothing.
      ItemInfo[90001] = new xItemInfo(90001, 1, 2); // No Equip PickupType 난이도별 아이템(Normal)
      ItemInfo[90002] = new xItemInfo(90002, 1, 2); // No Equip PickupType 난이도별 아이템(Hard)
      ItemInfo[90003] = new xItemInfo(90003, 1, 2); // No Equip PickupType 난이도별 아이템(Hell)
      ItemInfo[90004] = new xItemInfo(90004, 1, 2); // No Equip PickupType 난이도별 아이템(Helll)
      ItemInfo[90006] = new xItemInfo(90006, 1, 2); // No Equip PickupType 일반 동전 1%
      ItemInfo[90007] = new xItemInfo(90007, 1, 2); // No Equip PickupType 일반 동전 0.5%
      ItemInfo[90008] = new xItemInfo(90008, 1, 2); // No Equip PickupType 던전 재화1% 3분
      ItemInfo[90009] = new xItemInfo(90009, 1, 2); // No Equip PickupType 던전 재화0.5% 3분

      Monsters = new Dictionary<ushort, xMonster>();
      
      // Starts as UnknownError so that Result reads as failure until a request has actually
      // succeeded.
      Result = eResultCode.UnknownError;
    }

    protected string[] GetPostRequest(NameValueCollection Params)
    {
      // Every request goes through here with the configured Host and Port and a final argument of
      // 0. Because Login overwrites Host, requests after a successful Login go to the host its
      // reply named.
      return GetPostRequest(Host, Port, Uri + "/server/GameServer.php", Params, 0);
    }

    #region ZT1
    /// <summary>
    /// 게임서버 정보 GET/POST/REQ/ZT1
    /// </summary>
    public bool GetGameServerInfo()
    {
      try
      {
        // Reset first so that a Success left from an earlier call cannot pass the check below. The
        // check relies on GetPostRequest having set Result from this reply.
        Result = eResultCode.UnknownError;
        NameValueCollection Params = new NameValueCollection();
        Params.Add("admin_pass", AdminPassword);
        Params.Add("a", "ZT1");
        Params.Add("c", "1");
        Params.Add("e", AdminPassword);
        Params.Add("f", GameServerID);
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          // A reply that arrives but carries a non-success code becomes an exception with the raw
          // RecvData text. The catch then reports it through Error and the method returns false.
          if (Result != eResultCode.Success)
            throw new Exception(RecvData);

          // Index 0 is skipped; fields 1, 2 and 3 are the active flag, port and max user. If a
          // later field is missing or out of range, the method returns false, but fields already
          // parsed keep their new values. For example, GameServerActive can change even when the
          // port fails.
          int i = 1;
          GameServerActive = int.Parse(Data[i++]);
          GameServerPort = ushort.Parse(Data[i++]);
          GameServerMaxUser = ushort.Parse(Data[i++]);
          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.GetGameServerInfo:" + e.Message);
      }
      return false;
    }
    #endregion
    #region ZT2
    /// <summary>
    /// 게임서버 시작시간 설정 POST/REQ/ZT2
    /// </summary>
    public bool SetGameServerStartTime()
    {
      try
      {
        Result = eResultCode.UnknownError;
        NameValueCollection Params = new NameValueCollection();
        Params.Add("admin_pass", AdminPassword);
        Params.Add("a", "ZT2");
        Params.Add("c", "1");
        Params.Add("e", AdminPassword);
        Params.Add("f", GameServerID);
        // The single ZT2 action serves both setters: "g" names the field to set and "h" carries
        // its value.
        Params.Add("g", "start_time");
        // The GMT time is wrapped in literal double quotes before sending. The current-user count
        // in SetGameServerCurrentUser goes unquoted.
        Params.Add("h", "\"" + xTime.GmtNow_ToString() + "\"");
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          if (Result != eResultCode.Success)
            throw new Exception(RecvData);

          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.SetGameServerStartTime:" + e.Message);
      }
      return false;
    }
    /// <summary>
    /// 게임서버 현재접속인원 설정 POST/REQ/ZT2
    /// </summary>
    public bool SetGameServerCurrentUser(ushort curr_user)
    {
      try
      {
        Result = eResultCode.UnknownError;
        NameValueCollection Params = new NameValueCollection();
        Params.Add("admin_pass", AdminPassword);
        Params.Add("a", "ZT2");
        Params.Add("c", "1");
        Params.Add("e", AdminPassword);
        Params.Add("f", GameServerID);
        Params.Add("g", "curr_user");
        Params.Add("h", curr_user.ToString());
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          if (Result != eResultCode.Success)
            throw new Exception(RecvData);

          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.SetGameServerCurrentUser:" + e.Message);
      }
      return false;
    }
    #endregion
    #region ZT3
    /// <summary>
    /// 서버공지 획득 GET/POST/REQ/ZT3
    /// </summary>
    public bool GetNotice(string prev_time, out string msg, out string msg_time)
    {
      // Both outputs are set before the try, so they hold defaults even when the method returns
      // false: an empty message, and msg_time equal to prev_time, which the caller can pass back
      // unchanged next time.
      msg = "";
      msg_time = prev_time;
      try
      {
        Result = eResultCode.UnknownError;
        NameValueCollection Params = new NameValueCollection();
        Params.Add("admin_pass", AdminPassword);
        Params.Add("a", "ZT3");
        Params.Add("c", "1");
        Params.Add("e", AdminPassword);
        Params.Add("f", prev_time);
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          // DBError counts as a normal outcome here and returns true with the defaults. Only
          // Success reads field 1 as the new time and field 2 as the message.
          if (Result != eResultCode.Success && Result != eResultCode.DBError)
            throw new Exception(RecvData);

          if (Result == eResultCode.Success)
          {
            int i = 1;
            msg_time = Data[i++];
            msg = Data[i++];
          }
          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.GetNotice:" + e.Message);
      }
      return false;
    }
    #endregion
    #region ZT4
    /// <summary>
    /// 게임서버로그 기록 POST/REQ/ZT4
    /// </summary>
    public bool LogGameServer(string value)
    {
      try
      {
        Result = eResultCode.UnknownError;
        NameValueCollection Params = new NameValueCollection();
        Params.Add("admin_pass", AdminPassword);
        Params.Add("a", "ZT4");
        Params.Add("c", "1");
        Params.Add("e", AdminPassword);
        Params.Add("f", GameServerID);
        Params.Add("g", value);
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          if (Result != eResultCode.Success)
            throw new Exception(RecvData);

          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.LogGameServer:" + e.Message);
      }
      return false;
    }
    #endregion
    #region ZT5
    /// <summary>
    /// 실행중인 게임서버 획득 GET/POST/REQ/ZT5
    /// </summary>
    public bool GetActiveGameServers()
    {
      try
      {
        Result = eResultCode.UnknownError;
        NameValueCollection Params = new NameValueCollection();
        Params.Add("admin_pass", AdminPassword);
        Params.Add("a", "ZT5");
        Params.Add("c", "1");
        Params.Add("e", AdminPassword);
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          if (Result != eResultCode.Success)
            throw new Exception(RecvData);

          int i = 1;
          // Field 1 is the server count, followed by one address and port pair per server. For
          // example, a count of 2 reads fields 2–5.
          int Count = int.Parse(Data[i++]);
          // The dictionary is cleared and refilled while locked, so GetActiveGameServerArray
          // cannot copy a half-built set. If a port fails to parse mid-loop, the finally still
          // unlocks, and the dictionary keeps only the entries added before the failure.
          xEntity.Lock(ActiveGameServers);
          try
          {
            ActiveGameServers.Clear();
            for (int Index = 0; Index < Count; Index++)
            {
              string Address = Data[i++];
              ushort Port = ushort.Parse(Data[i++]);
              ServerInfo Info = new ServerInfo();
              Info.Address = Address;
              Info.Port = Port;
              ActiveGameServers[Address + ":" + Port] = Info;
            }
          }
          finally
          {
            xEntity.Unlock(ActiveGameServers, true);
          }
          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.GetActiveGameServers:" + e.Message);
      }
      return false;
    }
    /// <summary>
    /// 실행중인 게임서버 획득(스레드에러)
    /// </summary>
    public ServerInfo[] GetActiveGameServerArray()
    {
      // Copies the values into a new array under the same lock, so the caller can iterate without
      // holding it. An empty dictionary gives an empty array, and null is returned only if the
      // copy throws.
      xEntity.Lock(ActiveGameServers);
      try
      {
        ServerInfo[] ServerInfoArray = new ServerInfo[ActiveGameServers.Count];
        ActiveGameServers.Values.CopyTo(ServerInfoArray, 0);
        return ServerInfoArray;
      }
      catch (Exception)
      {
        return null;
      }
      finally
      {
        xEntity.Unlock(ActiveGameServers, true);
      }
    }
    #endregion
    #region AE8
    /// <summary>
    /// 강제 접속종료 GET/POST/REQ/AE8
    /// </summary>
    public bool Logouts(string accounts)
    {
      try
      {
        Result = eResultCode.UnknownError;
        // An empty accounts string sends nothing and returns false with Result left at
        // UnknownError. A null string throws here, is reported through Error, and also returns
        // false.
        if (accounts.Length > 0)
        {
          NameValueCollection Params = new NameValueCollection();
          Params.Add("admin_pass", AdminPassword);
          Params.Add("a", "AE8");
          Params.Add("c", "1");
          Params.Add("e", accounts);
          string[] Data = GetPostRequest(Params);
          if (Data != null)
          {
            if (Result != eResultCode.Success)
              throw new Exception(RecvData);

            return true;
          }
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.Logouts:" + e.Message);
      }
      return false;
    }
    #endregion
    #region AD
    /// <summary>
    /// 게임등록 GET/POST/REQ/AD
    /// e=이메일
    /// f=비밀번호
    /// </summary>
    public bool Login(string email, string password)
    {
      try
      {
        NameValueCollection Params = new NameValueCollection();
        Params.Add("a", "AD");
        Params.Add("e", email);
        Params.Add("f", password);
        Params.Add("g", "");
        // Login is the only player call sent without the encrypted stream, because the Signature
        // used as the key does not exist until this reply arrives.
        Result = eResultCode.UnknownError;
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          if (Result != eResultCode.Success)
            throw new Exception(RecvData);

          // Fields 1–4 are the account ID, the Signature that keys every later stream request, the
          // age, and the host that replaces Host for all later requests. A parse failure partway
          // through leaves the earlier fields already written.
          int i = 1;
          UserAccount.AccountID = ulong.Parse(Data[i++]);
          UserAccount.Signature = Data[i++];
          UserAccount.Age = byte.Parse(Data[i++]);
          Host = Data[i++];
          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.Login:" + e.Message);
      }
      return false;
    }
    #endregion
    #region AF
    /// <summary>
    /// 계정정보를 획득한다.
    /// </summary>
    public bool GetAccount()
    {
      try
      {
        NameValueCollection Params = new NameValueCollection();
        // The action code travels inside the encrypted stream instead of as a plain "a" field;
        // only the account ID goes in clear as "c".
        string EncStr = "a=AF;";
        Params.Add("stream", xCryptogram.EncryptString(EncStr, CryptIV, UserAccount.Signature));
        Params.Add("c", string.Format("{0}", UserAccount.AccountID));
        Result = eResultCode.UnknownError;
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          if (Result != eResultCode.Success)
            throw new Exception(RecvData);

          // Fields are read in a fixed order: ID, access, cash, max characters, then music, sound
          // and graphic. The last three are decimals, parsed with the current culture's number
          // format.
          int i = 1;
          UserAccount.AccountID = ulong.Parse(Data[i++]);
          UserAccount.Access = byte.Parse(Data[i++]);
          UserAccount.Cash = ulong.Parse(Data[i++]);
          UserAccount.MaxChar = byte.Parse(Data[i++]);
          UserAccount.Music = decimal.Parse(Data[i++]);
          UserAccount.Sound = decimal.Parse(Data[i++]);
          UserAccount.Graphic = decimal.Parse(Data[i++]);
          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.GetAccount:" + e.Message);
      }
      return false;
    }
    #endregion
    #region AL
    /// <summary>
    /// 게임서버 정보를 획득한다.
    /// </summary>
    public bool GetGameServers()
    {
      try
      {
        NameValueCollection Params = new NameValueCollection();
        string EncStr = "a=AL;";
        Params.Add("stream", xCryptogram.EncryptString(EncStr, CryptIV, UserAccount.Signature));
        Params.Add("c", string.Format("{0}", UserAccount.AccountID));
        Result = eResultCode.UnknownError;
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          if (Result != eResultCode.Success)
            throw new Exception(RecvData);

          int i = 1;
          // The list is cleared before parsing, so a failure mid-list leaves only the servers read
          // so far. A repeated server ID makes Add throw and the method return false.
          GameServers.Clear();
          // The count is parsed as a byte, so a reply can list at most 255 servers, and a larger
          // number fails the whole call.
          int GameServerCount = byte.Parse(Data[i++]);
          for (int j = 0; j < GameServerCount; j++)
          {
            xSysGameServer GameServer = new xSysGameServer();
            GameServer.ServerID = byte.Parse(Data[i++]);
            GameServer.ServerName = Data[i++];
            GameServer.Address = Data[i++];
            GameServer.Port = ushort.Parse(Data[i++]);
            GameServer.MaxUser = ushort.Parse(Data[i++]);
            GameServer.CurrUser = ushort.Parse(Data[i++]);
            GameServers.Add(GameServer.ServerID, GameServer);
          }
          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.GetGameServers:" + e.Message);
      }
      return false;
    }
    #endregion
    #region AH
    /// <summary>
    /// 캐릭터 정보를 획득한다.
    /// </summary>
    public bool GetCharacters()
    {
      try
      {
        NameValueCollection Params = new NameValueCollection();
        string EncStr = "a=AH;";
        Params.Add("stream", xCryptogram.EncryptString(EncStr, CryptIV, UserAccount.Signature));
        Params.Add("c", string.Format("{0}", UserAccount.AccountID));
        Result = eResultCode.UnknownError;
        // This timestamp is taken before the request is sent, so network delay until the server
        // stamps its time lowers DistanceTime.
        DateTime uStart = DateTime.UtcNow;
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          if (Result != eResultCode.Success)
            throw new Exception(RecvData);

          int i = 1;
          // Cleared before parsing, so a failed reply leaves Characters empty or holding only the
          // entries added before the failure.
          UserAccount.Characters.Clear();
          string starttime = Data[i++]; // 서버시간
          System.DateTime DTServerTime = xTime.TimeFromString(starttime);
          TimeSpan timespan = uStart - DTServerTime;
          DistanceTime = timespan.TotalSeconds;
          // Parsed as a byte, so the reply can carry at most 255 characters.
          int CharCount = byte.Parse(Data[i++]);
          for (int j = 0; j < CharCount; j++)
          {
            xUserCharacter newChar = new xUserCharacter();
            newChar.CharID = ulong.Parse(Data[i++]);
            newChar.ItemInfoID = int.Parse(Data[i++]);
            newChar.CharName = Data[i++];
            newChar.Exp = ulong.Parse(Data[i++]);
            newChar.Hair = int.Parse(Data[i++]);
            newChar.Face = int.Parse(Data[i++]);
            // Reads one short per element of newChar.Equip, so the reply must carry exactly that
            // many equipment fields before the counts that follow, or every later field shifts.
            for (int equipIndex = 0; equipIndex < newChar.Equip.Length; equipIndex++)
            {
              newChar.Equip[equipIndex] = short.Parse(Data[i++]);
            }
            int eqCount = int.Parse(Data[i++]);
            int InvenCount = int.Parse(Data[i++]);
            // Each inventory entry takes six fields and is stored under its Slot, so two entries
            // with the same slot leave only the later one.
            for (int invenIndex = 0; invenIndex < InvenCount; invenIndex++)
            {
              xUserItem item = new xUserItem();
              item.ItemID = ulong.Parse(Data[i++]);
              item.ItemInfoID = uint.Parse(Data[i++]);
              item.Count = uint.Parse(Data[i++]);
              ulong acquisitionTime = ulong.Parse(Data[i++]);
              item.Slot = ushort.Parse(Data[i++]);
              item.Upgrade = byte.Parse(Data[i++]);
              newChar.Inven[item.Slot] = item;
            }
            // A repeated CharID in one reply makes Add throw, and the method returns false.
            UserAccount.Characters.Add(newChar.CharID, newChar);
          }
          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.GetCharacters:" + e.Message);
      }
      return false;
    }
    /// <summary>
    /// 현재 선택된 캐릭터 정보를 획득한다.
    /// </summary>
    public bool GetCharacter()
    {
      try
      {
        NameValueCollection Params = new NameValueCollection();
        // Asks for UserAccount.ActiveCharID, which GetCharacters must already have put into
        // Characters. Otherwise the request is still sent, and then the method fails with
        // "character=null".
        string EncStr = "a=AI;" +
                        string.Format("e={0};", UserAccount.ActiveCharID);
        Params.Add("stream", xCryptogram.EncryptString(EncStr, CryptIV, UserAccount.Signature));
        Params.Add("c", string.Format("{0}", UserAccount.AccountID));
        Result = eResultCode.UnknownError;
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          if (Result != eResultCode.Success)
            throw new Exception(RecvData);
          int i = 1;
          xUserCharacter newChar = null;
          // The cached character object is updated in place instead of being replaced: its
          // collections are cleared and refilled, and it stays in Characters under the same key.
          if (!UserAccount.Characters.TryGetValue(UserAccount.ActiveCharID, out newChar))
            throw new Exception("character=null");

          // 초기화
          newChar.Inven.Clear();
          newChar.Skill.Clear();
          newChar.Quest.Clear();
          newChar.Stage.Clear();
          newChar.Buff.Clear();

          // From here a parse failure leaves the character partly filled, since the collections
          // are already cleared. CharID is overwritten from the reply, but the dictionary key
          // stays ActiveCharID.
          newChar.CharID = ulong.Parse(Data[i++]);
          newChar.ItemInfoID = int.Parse(Data[i++]);
          newChar.CharName = Data[i++];
          newChar.Exp = ulong.Parse(Data[i++]);
          newChar.Coin = ulong.Parse(Data[i++]);
          newChar.StageID = int.Parse(Data[i++]);
          newChar.InvenSize = short.Parse(Data[i++]);
          // MaxHP and MaxMP are parsed with float.Parse under the current culture's number format.
          newChar.MaxHP = float.Parse(Data[i++]);
          newChar.MaxMP = float.Parse(Data[i++]);
          newChar.Hair = int.Parse(Data[i++]);
          newChar.Face = int.Parse(Data[i++]);
          for (int equipIndex = 0; equipIndex < newChar.Equip.Length; equipIndex++)
          {
            newChar.Equip[equipIndex] = short.Parse(Data[i++]);
          }
          // Like Equip, the number of hot-slot fields read is set by the length of the HotSlot
          // array.
          for (int hotSlotIndex = 0; hotSlotIndex < newChar.HotSlot.Length; hotSlotIndex++)
          {
            newChar.HotSlot[hotSlotIndex] = int.Parse(Data[i++]);
          }

          newChar.SkillPoint = int.Parse(Data[i++]);
          newChar.TrainSkill = int.Parse(Data[i++]);
          // Each timed activity is sent as an ID or amount followed by a time string converted
          // with xTime.TimeFromString.
          newChar.TrainEndTime = xTime.TimeFromString(Data[i++]);
          newChar.MakeItem = int.Parse(Data[i++]);
          newChar.MakeEndTime = xTime.TimeFromString(Data[i++]);
          newChar.DungeonCoin = int.Parse(Data[i++]);
          newChar.DCoinSec = xTime.TimeFromString(Data[i++]);
          int eqCount = int.Parse(Data[i++]);
          int InvenCount = int.Parse(Data[i++]);
          for (int invenIndex = 0; invenIndex < InvenCount; invenIndex++)
          {
            xUserItem item = new xUserItem();
            item.ItemID = ulong.Parse(Data[i++]);
            item.ItemInfoID = uint.Parse(Data[i++]);
            item.Count = uint.Parse(Data[i++]);
            ulong acquisitionTime = ulong.Parse(Data[i++]);
            item.Slot = ushort.Parse(Data[i++]);
            item.Upgrade = byte.Parse(Data[i++]);
            newChar.Inven[item.Slot] = item;
          }
          // Coin is read a second time here, and this later value replaces the one read near the
          // start of the record.
          newChar.Coin = ulong.Parse(Data[i++]);
          int SkillPoint = int.Parse(Data[i++]);
          ulong acquisitionTime2 = ulong.Parse(Data[i++]);
          int SkillCount = int.Parse(Data[i++]);
          // Each skill is a single RefID field, and keying by RefID collapses any repeats.
          for (int skillIndex = 0; skillIndex < SkillCount; skillIndex++)
          {
            xUserSkill skill = new xUserSkill();
            skill.RefID = uint.Parse(Data[i++]);
            newChar.Skill[skill.RefID] = skill;
          }
          int QuestType = int.Parse(Data[i++]);
          ulong acquisitionTime3 = ulong.Parse(Data[i++]);
          int QuestCount = int.Parse(Data[i++]);
          // Each quest takes five fields (ref ID, state and three end counts); for example, 3
          // quests span 15 fields.
          for (int questIndex = 0; questIndex < QuestCount; questIndex++)
          {
            xUserQuest quest = new xUserQuest();
            quest.RefID = uint.Parse(Data[i++]);
            quest.State = byte.Parse(Data[i++]);
            quest.EndCount1 = int.Parse(Data[i++]);
            quest.EndCount2 = int.Parse(Data[i++]);
            quest.EndCount3 = int.Parse(Data[i++]);
            newChar.Quest[quest.RefID] = quest;
          }
          int StageType = int.Parse(Data[i++]);
          ulong acquisitionTime4 = ulong.Parse(Data[i++]);
          int StageCount = int.Parse(Data[i++]);
          // Each stage is a single RefID field, keyed so that repeats collapse.
          for (int stageIndex = 0; stageIndex < StageCount; stageIndex++)
          {
            xUserStage stage = new xUserStage();
            stage.RefID = uint.Parse(Data[i++]);
            newChar.Stage[stage.RefID] = stage;
          }
          int Buffcount = int.Parse(Data[i++]);
          // Each buff takes two fields, type and end time. Buffs go into a list, so repeated types
          // are all kept.
          for (int buffIndex = 0; buffIndex < Buffcount; buffIndex++)
          {
            xUserBuff buff = new xUserBuff();
            buff.Type = byte.Parse(Data[i++]);
            buff.EndTime = xTime.TimeFromString(Data[i++]);
            newChar.Buff.Add(buff);
          }
          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.GetCharacter:" + e.Message);
      }
      return false;
    }
    #endregion
    #region BA
    /// <summary>
    /// 캐릭터 로비 입장 알림
    /// </summary>
    public bool InLobby(byte ChannelID)
    {
      try
      {
        NameValueCollection Params = new NameValueCollection();
        // For example, ActiveCharID 7 and ChannelID 2 produce the plain text "a=BA;e=7;f=2;"
        // before encryption.
        string EncStr = "a=BA;" +
                        string.Format("e={0};", UserAccount.ActiveCharID) +
                        string.Format("f={0};", ChannelID);
        Params.Add("stream", xCryptogram.EncryptString(EncStr, CryptIV, UserAccount.Signature));
        Params.Add("c", string.Format("{0}", UserAccount.AccountID));
        Result = eResultCode.UnknownError;
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          if (Result != eResultCode.Success)
            throw new Exception(RecvData);
          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.InLobby:" + e.Message);
      }
      return false;
    }
    /// <summary>
    /// 캐릭터 로비 퇴장 알림
    /// </summary>
    public bool OutLobby()
    {
      try
      {
        NameValueCollection Params = new NameValueCollection();
        string EncStr = "a=BB;";
        Params.Add("stream", xCryptogram.EncryptString(EncStr, CryptIV, UserAccount.Signature));
        Params.Add("c", string.Format("{0}", UserAccount.AccountID));
        Result = eResultCode.UnknownError;
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          if (Result != eResultCode.Success)
            throw new Exception(RecvData);
          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.OutLobby:" + e.Message);
      }
      return false;
    }
    #endregion
    #region CA
    /// <summary>
    /// 스테이지 입장 알림
    /// </summary>
    public bool InStage(uint StageID, bool Retry)
    {
      try
      {
        NameValueCollection Params = new NameValueCollection();
        // Retry is sent as 1 or 0; for example, stage 12 with a retry becomes "a=CA;e=12;f=1;".
        string EncStr = "a=CA;" +
                        string.Format("e={0};", StageID) +
                        string.Format("f={0};", Retry ? 1 : 0);
        Params.Add("stream", xCryptogram.EncryptString(EncStr, CryptIV, UserAccount.Signature));
        Params.Add("c", string.Format("{0}", UserAccount.AccountID));
        Result = eResultCode.UnknownError;
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          if (Result != eResultCode.Success)
            throw new Exception(RecvData);
          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.InStage:" + e.Message);
      }
      return false;
    }
    /// <summary>
    /// 캐릭터 퇴장 알림
    /// </summary>
    public bool OutStage()
    {
      try
      {
        NameValueCollection Params = new NameValueCollection();
        string EncStr = "a=CB;";
        Params.Add("stream", xCryptogram.EncryptString(EncStr, CryptIV, UserAccount.Signature));
        Params.Add("c", string.Format("{0}", UserAccount.AccountID));
        Result = eResultCode.UnknownError;
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          if (Result != eResultCode.Success)
            throw new Exception(RecvData);
          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.OutStage:" + e.Message);
      }
      return false;
    }
    #endregion
    #region EE
    /// <summary>
    /// 몬스터 아이템 드랍패턴 생성을 알림
    /// </summary>
    public bool CreateMonster(ushort MonsterID, uint MonsterInfoID, bool Party)
    {
      try
      {
        NameValueCollection Params = new NameValueCollection();
        // For example, monster 5, info 300 and a party give "a=EE;e=5;f=300;g=1;" before
        // encryption.
        string EncStr = "a=EE;" +
                        string.Format("e={0};", MonsterID) +
                        string.Format("f={0};", MonsterInfoID) +
                        string.Format("g={0};", Party ? 1 : 0);
        Params.Add("stream", xCryptogram.EncryptString(EncStr, CryptIV, UserAccount.Signature));
        Params.Add("c", string.Format("{0}", UserAccount.AccountID));
        Result = eResultCode.UnknownError;
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          if (Result != eResultCode.Success)
            throw new Exception(RecvData);
          int i = 1;
          xDropItemPack itemPack = new xDropItemPack();
          // Field 1 is an index into Monsters, and fields 2–3 give the pack ID and max grade. The
          // pack is stored in DropItemPacks before the monster lookup, so a missing monster still
          // leaves the pack stored while the method returns false. A PackID already present makes
          // Add throw.
          ushort Index = ushort.Parse(Data[i++]);
          itemPack.PackID = ulong.Parse(Data[i++]);
          itemPack.MaxGrade = byte.Parse(Data[i++]);
          DropItemPacks.Add(itemPack.PackID, itemPack);
          xMonster monster = null;
          if (!Monsters.TryGetValue(Index, out monster))
            throw new Exception(RecvData);
          monster.ItemPack = itemPack;
          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.CreateMonster:" + e.Message);
      }
      return false;
    }
    #endregion
    #region DD
    /// <summary>
    /// 몬스터가 사망했다고 알림
    /// </summary>
    public bool DeathMonster(int MonsterInfoID, bool Quest, bool Party)
    {
      try
      {
        NameValueCollection Params = new NameValueCollection();
        string EncStr = "a=DD;" +
                        string.Format("e={0};", MonsterInfoID) +
                        string.Format("f={0};", Quest ? 1 : 0) +
                        string.Format("g={0};", Party ? 1 : 0);
        Params.Add("stream", xCryptogram.EncryptString(EncStr, CryptIV, UserAccount.Signature));
        Params.Add("c", string.Format("{0}", UserAccount.AccountID));
        Result = eResultCode.UnknownError;
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          if (Result != eResultCode.Success)
            throw new Exception(RecvData);
          // Checked only after the server has reported success, so a missing active character
          // returns false even though the server accepted the request.
          xUserCharacter ActiveChar = UserAccount.ActiveChar;
          if (ActiveChar == null)
            throw new Exception(RecvData);
          int i = 1;
          int questResult = int.Parse(Data[i++]);
          // The character's Exp is replaced with the total the server sends, not increased
          // locally.
          ActiveChar.Exp = ulong.Parse(Data[i++]);
          int okQuestCount = int.Parse(Data[i++]);
          // Each entry after the count takes four fields; for example, 2 entries span 8 fields.
          for (int QuestIndex = 0; QuestIndex < okQuestCount; QuestIndex++)
          {
            uint RefID = uint.Parse(Data[i++]);
            int Count1 = int.Parse(Data[i++]);
            int Count2 = int.Parse(Data[i++]);
            int Count3 = int.Parse(Data[i++]);
          }
          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.DeathMonster:" + e.Message);
      }
      return false;
    }
    #endregion
    #region EA
    /// <summary>
    /// 아이템 파밍 알림
    /// </summary>
    public bool PickupItem(ulong PackID)
    {
      try
      {
        NameValueCollection Params = new NameValueCollection();
        string EncStr = "a=EA;" +
                        string.Format("e={0};", PackID);
        Params.Add("stream", xCryptogram.EncryptString(EncStr, CryptIV, UserAccount.Signature));
        Params.Add("c", string.Format("{0}", UserAccount.AccountID));
        Result = eResultCode.UnknownError;
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          if (Result != eResultCode.Success)
            throw new Exception(RecvData);
          xUserCharacter ActiveChar = UserAccount.ActiveChar;
          if (ActiveChar == null)
            throw new Exception(RecvData);
          int i = 1;
          // The reply names the pack, which must be one that CreateMonster stored. Otherwise the
          // method returns false and nothing is removed.
          ulong uPackID = ulong.Parse(Data[i++]);
          xDropItemPack itemPack = null;
          if (!DropItemPacks.TryGetValue(uPackID, out itemPack))
            throw new Exception(RecvData);
          int ItemCount = int.Parse(Data[i++]);
          // Each item entry takes two fields, info ID and count, and they must be read to reach
          // the coin fields after them.
          for (int j = 0; j < ItemCount; j++)
          {
            xUserItem item = new xUserItem();
            item.ItemID = 0;
            item.ItemInfoID = uint.Parse(Data[i++]);
            item.Count = uint.Parse(Data[i++]);
          }
          // Coin is set to the server's total rather than increased by the pickup.
          ActiveChar.Coin = ulong.Parse(Data[i++]);
          int arrCoinUnit = int.Parse(Data[i++]);
          // The pack is removed only after every field has parsed, so a failed parse leaves the
          // pack in DropItemPacks.
          DropItemPacks.Remove(uPackID);
          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.PickupItem:" + e.Message);
      }
      return false;
    }
    #endregion
    #region ED
    /// <summary>
    /// 아이템 판매 알림
    /// </summary>
    public bool SellItem(ushort Slot, int Count)
    {
      try
      {
        NameValueCollection Params = new NameValueCollection();
        // For example, selling 3 items from slot 4 sends "a=ED;e=4;f=3;".
        string EncStr = "a=ED;" +
                        string.Format("e={0};", Slot) +
                        string.Format("f={0};", Count);
        Params.Add("stream", xCryptogram.EncryptString(EncStr, CryptIV, UserAccount.Signature));
        Params.Add("c", string.Format("{0}", UserAccount.AccountID));
        Result = eResultCode.UnknownError;
        string[] Data = GetPostRequest(Params);
        if (Data != null)
        {
          if (Result != eResultCode.Success)
            throw new Exception(RecvData);
          xUserCharacter ActiveChar = UserAccount.ActiveChar;
          if (ActiveChar == null)
            throw new Exception(RecvData);
          int i = 1;
          // The reply gives the new coin total, a coin unit, the count left, and the slot it
          // applies to. That slot, not the requested Slot argument, selects the inventory entry
          // updated below.
          ActiveChar.Coin = ulong.Parse(Data[i++]);
          int CoinUnit = int.Parse(Data[i++]);
          int ItemCount = int.Parse(Data[i++]);
          ushort arrSlot = ushort.Parse(Data[i++]);
          xUserItem Item = null;
          ActiveChar.Inven.TryGetValue(arrSlot, out Item); // 가지고 있는 아이템 획득
          if (Item == null)
            throw new Exception(RecvData);
          // A positive remaining count overwrites the item's Count; zero or a negative count
          // removes the slot from Inven.
          if (ItemCount > 0)
            Item.Count = (uint)ItemCount; // 슬롯에 남은 개수
          else
            ActiveChar.Inven.Remove(arrSlot);
          return true;
        }
      }
      catch (Exception e)
      {
        Error("cWebClient.SellItem:" + e.Message);
      }
      return false;
    }
    #endregion

    /// <summary>
    /// An address and port pair: stored in ActiveGameServers by GetActiveGameServers and returned
    /// in arrays by GetActiveGameServerArray.
    /// </summary>
    public class ServerInfo
    {
      public string Address { get; set; }
      public ushort Port { get; set; }
    }

    /// <summary>
    /// Consecutive integer codes from 1100 to 1107, one per connection event name.
    /// </summary>
    public class ConnectionLogType
    {
      public const int LogOut = 1100;
      public const int ServerDown = 1101;
      public const int AlreadyLogin = 1102;
      public const int KickOut = 1103;
      public const int Login = 1104;
      public const int CharLogIn = 1105;
      public const int CharLogOut = 1106;
      public const int AccountLogin = 1107;
    }
  }
}
