/*
 * Connects one xClient to a game server as a Unity component, decodes what it receives and routes
 * each packet to an overridable handler chosen by its order code. Received bytes arrive through
 * the DoRecv callback handed to the client in Awake. Ping and alive orders are handled there at
 * once, and every other order is put on RecvQueue. UpdateNetwork, called from FixedUpdate, drains
 * that queue into OnRecv, which reads the result code and switches to one Recv method per order.
 * When UseUpdateThread is true, a background thread started by Connect drives GameClient.Update;
 * otherwise UpdateNetwork does it each fixed step.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace AlsaVik
{
	/// <summary>
	/// UnityEngine.MonoBehaviour Network Module
	/// </summary>
	public class xNetConnector : MonoBehaviour
	{
		/// <summary>
		/// IV handed with CryptogramKey to the static xNetwork.SetCryptogram in Awake. A subclass
		/// can give both fields its own values, since they are only read when Awake runs.
		/// </summary>
		protected string CryptogramIV = "0123456789ABCDEF";

		/// <summary>
		/// Key paired with CryptogramIV; both go to xNetwork.SetCryptogram together before
		/// GameClient is created.
		/// </summary>
		protected string CryptogramKey = "0123456789ABCDEF0123456789ABCDEF";

		/// <summary>
		/// 클라이언트 버전
		/// </summary>
		public string ClientVersion;

		/// <summary>
		/// 접속할 서버주소
		/// </summary>
		public string ServerAddress;

		/// <summary>
		/// 접속할 서버포트
		/// </summary>
		public ushort GamePort;

		/// <summary>
		/// 채널서버 접속포트
		/// </summary>
		public ushort ChatPort;

		/// <summary>
		/// xCryptogram.DefaultIV 와 xCryptogram.DefaultKeys 사용여부
		/// </summary>
		protected bool UseCryptogram;

		/// <summary>
		/// 슬로우네트워크 경고횟수
		/// </summary>
		protected int NetworkWarningCount;

		/// <summary>
		/// 핑체크 주기
		/// </summary>
		protected double PingCheckTime;

		/// <summary>
		/// 네트워크 수신 큐
		/// </summary>
		protected xQueue<xPacket> RecvQueue = new xQueue<xPacket>();

		/// <summary>
		/// This Game Client
		/// </summary>
		public xClient GameClient { get; private set; }

		/// <summary>
		/// <para>Game Clients</para>
		/// <para>GameClient.ClientID, GameClient</para>
		/// </summary>
		public Dictionary<uint, xClient> Clients { get; private set; }

		/// <summary>
		/// <para>Game Channels</para>
		/// </summary>
		public Dictionary<byte, xChannel> Channels { get; private set; }

		/// <summary>
		/// <para>Game StageInfo</para>
		/// </summary>
		public Dictionary<uint, xStageInfo> StageInfo { get; private set; }

		/// <summary>
		/// Network Info (Thread Only)
		/// </summary>
		public class xStageInfo
		{
			/// <summary>
			/// Filled by SetStageInfo from a ushort party count, so it holds 0 to 65535 even though
			/// the field is an int.
			/// </summary>
			public int PartyCount;
			/// <summary>
			/// Set together with PartyCount whenever SetStageInfo replaces the entry for a stage.
			/// </summary>
			public bool IsOpenParty;
		}

		/// <summary>
		/// 네트워크 처리 쓰레드 사용여부
		/// </summary>
		public bool UseUpdateThread = true;

		/// <summary>
		/// 네트워크 처리 쓰레드
		/// </summary>
		protected Thread UpdateThread;

		/// <summary>
		/// 기본값 지정
		/// </summary>
		protected virtual void Reset()
		{
			// Reset is the Unity editor callback for adding or resetting the component, so these
			// values are only inspector defaults. A ChatPort of 0 means no chat port has been
			// learned yet; RecvChannelIn fills it in later.
			ClientVersion = "1.0.0.0";
			ServerAddress = "localhost";
			GamePort = 12345;
			ChatPort = 0;
			UseCryptogram = false;
			UseUpdateThread = true;
		}

		/// <summary>
		/// 초기화
		/// </summary>
		protected virtual void Awake()
		{
			// Runs before GameClient is constructed, so the static cryptogram settings are already
			// in place when the client is built.
			xNetwork.SetCryptogram(CryptogramIV, CryptogramKey);
			// UseCryptogram is read only here, so it has to be set before Awake. DoRecv and
			// DoClose are the paths by which received data and connection closes reach this
			// component.
			GameClient = new xClient(false, false, this, UseCryptogram, DoRecv, DoClose);
			Clients = new Dictionary<uint, xClient>();
			Channels = new Dictionary<byte, xChannel>();
			StageInfo = new Dictionary<uint, xStageInfo>();
			// Cleared whatever the inspector held, so a chat port only exists after this client's
			// own CHANNEL_IN entry sets it.
			ChatPort = 0;
			NetworkWarningCount = 0;
			// PingCheckTime and NetworkWarningCount are only reset in this code; nothing here
			// reads them.
			PingCheckTime = 0;
		}

		/// <summary>
		/// 시작
		/// </summary>
		protected virtual void Start()
		{
		}

		/// <summary>
		/// 매프레임별 호출
		/// </summary>
		public virtual void FixedUpdate()
		{
			// FixedUpdate follows Unity's fixed timestep rather than the rendered frame rate.
			// Because queued packets are dispatched here, every handler reached through OnRecv
			// runs on Unity's main thread.
			UpdateNetwork();
		}

		/// <summary>
		/// 종료시 호출
		/// </summary>
		public virtual void OnApplicationQuit()
		{
			// Closing on quit also lets the update thread stop, because its loop tests
			// GameClient.Connected on every pass.
			Disconnect();
		}

		/// <summary>
		/// 서버에 접속합니다.
		/// </summary>
		/// <param name="ServerAddress">서버주소</param>
		/// <param name="ServerPort">서버포트</param>
		/// <returns>성공여부</returns>
		public bool Connect(string ServerAddress, ushort ServerPort)
		{
			// Failures come back as false rather than as exceptions: a refused connection is
			// thrown and then swallowed by the catch below, along with any other error.
			try
			{
				// The ServerAddress parameter hides the field of the same name, so the inspector
				// value is only used if a caller passes it in.
				if (GameClient.Connect(ServerAddress, ServerPort) == false)
					throw new Exception(String.Format("서버({0}:{1}) 접속 실패", ServerAddress, ServerPort));

				// The thread is started only after a successful connect. Each successful call
				// starts a new thread, and UpdateThread keeps the latest one.
				if (UseUpdateThread == true)
				{
					UpdateThread = new Thread(this.ThreadUpdate);
					UpdateThread.Start();
				}

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// 과부화경고에 대한 처리
		/// </summary>
		protected virtual void OnSlowNetwork(string message)
		{
			// By default this only writes a warning line; override it to show the slowdown to the
			// player.
			Warning(message);
		}

		/// <summary>
		/// 네트워크 처리 쓰레드
		/// </summary>
		private void ThreadUpdate()
		{
			try
			{
				// UpdateFreq is in seconds and is turned into a sleep in milliseconds, capped at
				// 33. For example, 0.02 gives 20 ms, while 0.1 gives 100, which is capped to 33.
				int milliseconds = Math.Min(33, (int)(GameClient.UpdateFreq * 1000d));
				// The loop ends once the client reports it is no longer connected, which ends the
				// thread.
				while (GameClient.Connected == true)
				{
					Thread.Sleep(milliseconds);
					// A false from Update is treated as a lost connection and closes the client.
					if (GameClient.Update(xTime.Now()) == false)
						GameClient.OnDisconnect();
				}
			}
			catch (Exception e)
			{
				// Any exception ends the thread after it is logged, and the connection is closed
				// so the main thread does not keep using a dead client.
				Print("ThreadUpdate=" + e);
				Disconnect();
			}
		}

		/// <summary>
		/// 네트워크 처리 본체
		/// </summary>
		public void UpdateNetwork()
		{
			try
			{
				// Because of the short-circuit, Update is never called here while the thread owns
				// pumping. On failure the method returns early, and queued packets stay queued.
				if (UseUpdateThread == false && GameClient.Update(xTime.Now()) == false)
				{
					GameClient.OnDisconnect();
					return;
				}

				// The Count check skips the dequeue loop on frames where nothing arrived.
				if (RecvQueue.Count > 0)
				{
					xPacket packet = null;
					// The loop stops at the first null from Dequeue. Each packet reaches OnRecv
					// with its stream positioned just after the order code.
					while ((packet = RecvQueue.Dequeue()) != null)
						OnRecv(packet.Client, packet.Order, packet.Bits);
				}
			}
			catch (Exception e)
			{
				// OnRecv catches its own errors, so this mainly catches failures from Update or
				// the queue; packets left in the queue wait for the next call.
				Print("UpdateNetwork=" + e);
				Disconnect();
			}
		}

		/// <summary>
		/// 게임클라이언트 추가
		/// </summary>
		/// <param name="id">GameClient.ClientID</param>
		/// <param name="value">기본값</param>
		public bool AddClient(uint id, xClient value)
		{
			// Dictionary.Add throws ArgumentException on a duplicate id, so a true result only
			// means the add did not throw.
			Clients.Add(id, value);
			return true;
		}

		/// <summary>
		/// 게임클라이언트 제거
		/// </summary>
		public void RemoveClient(uint id)
		{
			// Removing an id that is not present does nothing.
			Clients.Remove(id);
		}

		/// <summary>
		/// 게임클라이언트 제거
		/// </summary>
		public void RemoveAllClient()
		{
			Clients.Clear();
		}

		/// <summary>
		/// 게임클라이언트 정보 얻기
		/// </summary>
		public bool GetClient(uint id, out xClient value)
		{
			// When the id is absent, the method returns false and value is null.
			return Clients.TryGetValue(id, out value);
		}

		/// <summary>
		/// 채널정보 추가
		/// </summary>
		/// <param name="value">채널정보</param>
		public bool AddChannel(byte id, xChannel value)
		{
			// A duplicate id throws here. RecvChannelList clears the table first so that a new
			// list can be added.
			Channels.Add(id, value);
			return true;
		}

		/// <summary>
		/// 채널정보 제거
		/// </summary>
		/// <param name="id">채널ID</param>
		public bool RemoveChannel(byte id)
		{
			// Returns true whether or not the id was present.
			Channels.Remove(id);
			return true;
		}

		/// <summary>
		/// 채널정보 제거
		/// </summary>
		public bool RemoveAllChannel()
		{
			Channels.Clear();
			return true;
		}

		/// <summary>
		/// 채널정보 얻기
		/// </summary>
		public bool GetChannel(byte id, out xChannel value)
		{
			return Channels.TryGetValue(id, out value);
		}

		/// <summary>
		/// 스테이지 정보 설정
		/// </summary>
		public void SetStageInfo(uint StageID, ushort PartyCount, bool IsOpenParty)
		{
			// The indexer replaces any earlier entry for the stage with a fresh object instead of
			// updating the old one.
			StageInfo[StageID] = new xStageInfo();
			StageInfo[StageID].PartyCount = PartyCount;
			StageInfo[StageID].IsOpenParty = IsOpenParty;
		}

		/// <summary>
		/// 스테이지 정보 초기화
		/// </summary>
		public void RemoveAllStageInfo()
		{
			// Leaves the dictionary empty but still allocated, so later SetStageInfo calls work.
			StageInfo.Clear();
		}

		/// <summary>
		/// 로그
		/// </summary>
		public virtual void Log(params object[] values)
		{
			// Goes to xDebug rather than the console. The line starts with the GMT time string and
			// the position from xDebug.CallFunctionPos(2), followed by the values joined by
			// xObject.ValueToString.
			xDebug.Log(String.Format("{0}|{1} > {2}", xTime.GmtNow_ToString(), xDebug.CallFunctionPos(2), xObject.ValueToString(values)));
		}

		/// <summary>
		/// 콘솔 출력
		/// </summary>
		public virtual void Print(params object[] values)
		{
			// Same layout as Log, but written to the console in white on black.
			xConsole.WriteColor(String.Format("{0}|{1} > {2}", xTime.GmtNow_ToString(), xDebug.CallFunctionPos(2), xObject.ValueToString(values)), ConsoleColor.White, ConsoleColor.Black);
		}

		/// <summary>
		/// 콘솔 경고
		/// </summary>
		public virtual void Warning(params object[] values)
		{
			// Adds the managed thread id padded to five digits ("d05" turns 7 into "00007").
			// Warnings can come from the update thread or the receive callback as well as the main
			// thread.
			xConsole.WriteColor(String.Format("{0}|{1}|{2} > {3}", xTime.GmtNow_ToString(), Thread.CurrentThread.ManagedThreadId.ToString("d05"), xDebug.CallFunctionPos(2), xObject.ValueToString(values)), ConsoleColor.DarkYellow);
		}

		/// <summary>
		/// 콘솔 에러
		/// </summary>
		public virtual void Error(params object[] values)
		{
			// Same layout as Warning, in red; used by OnRecv when a packet cannot be handled.
			xConsole.WriteColor(String.Format("{0}|{1}|{2} > {3}", xTime.GmtNow_ToString(), Thread.CurrentThread.ManagedThreadId.ToString("d05"), xDebug.CallFunctionPos(2), xObject.ValueToString(values)), ConsoleColor.Red);
		}

		/// <summary>
		/// DoClose Callback
		/// </summary>
		private void DoClose(xClient client)
		{
			// Keeps the callback private while letting subclasses react through the virtual
			// OnClose.
			OnClose(client);
		}

		/// <summary>
		/// 연결 종료시 호출
		/// </summary>
		protected virtual void OnClose(xClient client)
		{
		}

		/// <summary>
		/// 접속 종료
		/// </summary>
		protected void Disconnect()
		{
			// Guards calls made before Awake has created GameClient, for example when quitting
			// early.
			if (GameClient != null)
				GameClient.OnDisconnect();
		}
		#region Recv Process
		/// <summary>
		/// DoRecv Callback
		/// </summary>
		protected virtual void DoRecv(xClient Client, byte[] Data, int Size)
		{
			// Decrypts with the IV and key stored on the receiving client, not with the
			// component's fields.
			if (Client.UseCryptogram == true)
				Data = xCryptogram.Decrypt(Data, Client.DataIV, Client.DataKey);

			// The bytes are copied into a new stream and rewound so that reading starts at the
			// first byte.
			xBitStream Bits = new xBitStream();
			Bits.Write(Data, 0, Data.Length);
			Bits.Position = 0;

			// Only the order is read here. For queued packets the result code is read later in
			// OnRecv, so the stream must stay at this position.
			xNetwork.eOrder order = xNetwork.ReadOrder(Bits);
			switch (order)
			{
				// Ping and alive orders are answered inside the receive callback rather than
				// queued, so their handling does not wait for the next FixedUpdate.
				case xNetwork.eOrder.NETWORK_PING:
					{
						xNetwork.eResult result = xNetwork.ReadResult(Bits);
						RecvNetworkPing(Client, result, Bits);
					}
					break;
				case xNetwork.eOrder.SERVER_PING:
					{
						xNetwork.eResult result = xNetwork.ReadResult(Bits);
						RecvServerPing(Client, result, Bits);
					}
					break;
				case xNetwork.eOrder.ALIVE:
					{
						// Every alive packet produces a warning line, tagged with the id of
						// whichever thread is running the callback.
						Warning("RECV ALIVE");
						xNetwork.eResult result = xNetwork.ReadResult(Bits);
						RecvAlive(Client, result, Bits);
					}
					break;
				default:
					// All other orders, including unknown ones, are deferred. OnRecv rejects
					// unknown orders when the queue is drained.
					RecvQueue.Enqueue(new xPacket(Client, order, Bits));
					break;
			}
		}

		/// <summary>
		/// 수신된 패킷을 처리합니다.
		/// </summary>
		/// <param name="client">대상 xClient</param>
		/// <param name="order">수신된 Order</param>
		/// <param name="bits">수신된 xBitStream</param>
		protected virtual void OnRecv(xClient client, xNetwork.eOrder order, xBitStream bits)
		{
			try
			{
				// The result code is read once for every order. Each handler then reads only its
				// own payload from the same stream.
				xNetwork.eResult result = xNetwork.ReadResult(bits);
				switch (order)
				{
					case xNetwork.eOrder.CLIENT_PING: RecvClientPing(client, result, bits); break;
					case xNetwork.eOrder.TOTAL_PING: RecvTotalPing(client, result, bits); break;

					case xNetwork.eOrder.SERVER_LOGIN: RecvServerLogin(client, result, bits); break;
					case xNetwork.eOrder.SERVER_ISLOGIN: RecvServerIsLogin(client, result, bits); break;
					case xNetwork.eOrder.SERVER_IN: RecvServerIn(client, result, bits); break;
					case xNetwork.eOrder.CHAT_SERVER_IN: RecvChatServerIn(client, result, bits); break;
					case xNetwork.eOrder.SERVER_OUT: RecvServerOut(client, result, bits); break;
					case xNetwork.eOrder.SERVER_NOTICE: RecvServerNotice(client, result, bits); break;

					case xNetwork.eOrder.CLIENT_INFO_DEFAULT: RecvClientInfoDefault(client, result, bits); break;
					case xNetwork.eOrder.CLIENT_LIST: RecvClientList(client, result, bits); break;
					case xNetwork.eOrder.CLIENT_CHAT: RecvClientChat(client, result, bits); break;
					case xNetwork.eOrder.CLIENT_LEVELUP: RecvClientLevelup(client, result, bits); break;
					case xNetwork.eOrder.CLIENT_FRIEND_REQ: RecvClientFriendReq(client, result, bits); break;
					case xNetwork.eOrder.CLIENT_FRIEND_RES: RecvClientFriendRes(client, result, bits); break;

					case xNetwork.eOrder.CHANNEL_LIST: RecvChannelList(client, result, bits); break;
					case xNetwork.eOrder.CHANNEL_IN: RecvChannelIn(client, result, bits); break;
					case xNetwork.eOrder.CHANNEL_OUT: RecvChannelOut(client, result, bits); break;
					case xNetwork.eOrder.CHANNEL_DATA: RecvChannelData(client, result, bits); break;
					case xNetwork.eOrder.CHANNEL_CHAT: RecvChannelChat(client, result, bits); break;

					case xNetwork.eOrder.PARTY_INVITE_REQ: RecvPartyInviteReq(client, result, bits); break;
					case xNetwork.eOrder.PARTY_INVITE_RES: RecvPartyInviteRes(client, result, bits); break;
					case xNetwork.eOrder.PARTY_OUT: RecvPartyOut(client, result, bits); break;
					case xNetwork.eOrder.PARTY_CHAT: RecvPartyChat(client, result, bits); break;
					case xNetwork.eOrder.PARTY_LOCK: RecvPartyLock(client, result, bits); break;
					case xNetwork.eOrder.PARTY_USER_BUSY: RecvPartyUserBusy(client, result, bits); break;

					case xNetwork.eOrder.STAGE_IN_REQUEST: RecvStageInRequest(client, result, bits); break;
					case xNetwork.eOrder.STAGE_IN_ACCEPT: RecvStageInAccept(client, result, bits); break;
					case xNetwork.eOrder.STAGE_USER_IN: RecvStageUserIn(client, result, bits); break;
					case xNetwork.eOrder.STAGE_USER_OUT: RecvStageUserOut(client, result, bits); break;
					case xNetwork.eOrder.STAGE_USER_MOVE: RecvStageUserMove(client, result, bits); break;
					case xNetwork.eOrder.STAGE_USER_ATTACK_MONSTER: RecvStageUserAttackMonster(client, result, bits); break;
					case xNetwork.eOrder.STAGE_USER_SKILL_SELF: RecvStageUserSkillSelf(client, result, bits); break;
					case xNetwork.eOrder.STAGE_USER_SKILL_MONSTER: RecvStageUserSkillMonster(client, result, bits); break;
					case xNetwork.eOrder.STAGE_USER_SKILL_POS: RecvStageUserSkillPos(client, result, bits); break;
					case xNetwork.eOrder.STAGE_USER_DAMAGE: RecvStageUserDamage(client, result, bits); break;
					case xNetwork.eOrder.STAGE_USER_ITEM_USE_SELF: RecvStageUserItemUseSelf(client, result, bits); break;
					case xNetwork.eOrder.STAGE_USER_TRIGGER_ON: RecvStageUserTriggerOn(client, result, bits); break;

					case xNetwork.eOrder.STAGE_MON_IN: RecvStageMonIn(client, result, bits); break;
					case xNetwork.eOrder.STAGE_MON_MOVE: RecvStageMonMove(client, result, bits); break;
					case xNetwork.eOrder.STAGE_MON_ATTACK_USER: RecvStageMonAttackUser(client, result, bits); break;
					case xNetwork.eOrder.STAGE_MON_SKILL_SELF: RecvStageMonSkillSelf(client, result, bits); break;
					case xNetwork.eOrder.STAGE_MON_SKILL_ACTOR: RecvStageMonSkillUser(client, result, bits); break;
					case xNetwork.eOrder.STAGE_MON_SKILL_POS: RecvStageMonSkillPos(client, result, bits); break;
					case xNetwork.eOrder.STAGE_MON_DAMAGE: RecvStageMonDamage(client, result, bits); break;

					case xNetwork.eOrder.STAGE_DATA: RecvStageData(client, result, bits); break;
					default:
						// An unrecognised order is turned into an exception so the catch below can
						// log it and disconnect.
						throw new xNetworkUnknownOrderException();
				}
			}
			catch (xNetworkUnknownOrderException)
			{
				// Logs which client sent the unknown order before closing the connection.
				Error(String.Format("ClientID({0}):Order({1})", client.ClientID, order));
				Disconnect();
			}
			catch (xNetworkException)
			{
				// Network exceptions close the connection without writing an error line.
				Disconnect();
			}
			catch (Exception e)
			{
				// Any other failure, such as a payload read past its end, is logged and then
				// closes the connection.
				Error(e);
				Disconnect();
			}
		}

		/// <summary>
		/// 서버로부터 수신된 NETWORK_PING에 대한 처리
		/// </summary>
		protected virtual void RecvNetworkPing(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			// End takes the arrival time, and a true result is the signal to warn. Avg is printed
			// with six decimals; for example, 0.0123456 appears as 0.012346.
			if (Client.NetworkPing.End(xTime.Now()) == true)
			{
				// 서버의 응답이 느린경우 보냄
				Warning(String.Format("NETWORK_PING : {0}", Client.NetworkPing.Avg.ToString("f6")));
			}
		}

		/// <summary>
		/// 서버로부터 수신된 SERVER_PING에 대한 처리
		/// </summary>
		protected virtual void RecvServerPing(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			// Same pattern as the network ping, using the client's ServerPing timer.
			if (Client.ServerPing.End(xTime.Now()) == true)
			{
				// 서버의 응답이 느린경우 보냄
				Warning(String.Format("SERVER_PING : {0}", Client.ServerPing.Avg.ToString("f6")));
			}
		}

		/// <summary>
		/// 서버로부터 수신된 CLIENT_PING에 대한 처리
		/// </summary>
		protected virtual void RecvClientPing(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			// Unlike network and server pings, this one arrives through the queue, so its End time
			// is taken when UpdateNetwork dispatches it.
			if (Client.ClientPing.End(xTime.Now()) == true)
			{
				// 서버의 응답이 느린경우 보냄
				Warning(String.Format("CLIENT_PING : {0}", Client.ClientPing.Avg.ToString("f6")));
			}
		}

		/// <summary>
		/// 서버로부터 수신된 TOTAL_PING에 대한 처리
		/// </summary>
		protected virtual void RecvTotalPing(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			// Also queued, so the measured time includes the wait until the next FixedUpdate.
			if (Client.TotalPing.End(xTime.Now()) == true)
			{
				// 서버의 응답이 느린경우 보냄
				Warning(String.Format("TOTAL_PING : {0}", Client.TotalPing.Avg.ToString("f6")));
			}
		}

		/// <summary>
		/// 서버로부터 수신된 ALIVE에 대한 처리
		/// </summary>
		protected virtual void RecvAlive(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			// The reply is always sent on GameClient, whichever client the alive arrived on.
			GameClient.SendAlive();
		}

		/// <summary>
		/// 서버로부터 수신된 SERVER_LOGIN에 대한 처리
		/// </summary>
		protected virtual void RecvServerLogin(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			// 서버인증 실패
			if (result != xNetwork.eResult.SUCCESS)
			{
				// On failure the result is printed and AccountID keeps its earlier value.
				Print("FAILED : " + result);
				return;
			}

			// 서버에서 할당된 AccountID
			GameClient.AccountID = xNetwork.ReadAccountId(bits);

			// Prints the ClientID, which RecvServerIn sets, beside the account id just received.
			Print(GameClient.ClientID, GameClient.AccountID);
		}

		/// <summary>
		/// 서버로부터 수신된 SERVER_ISLOGIN에 대한 처리
		/// </summary>
		protected virtual void RecvServerIsLogin(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			// 검색실패
			if (result != xNetwork.eResult.SUCCESS)
			{
				Print("FAILED : " + result);
				return;
			}

			// The four fields are read in wire order; reading them in any other order would
			// misread every later field.
			uint client_id = xNetwork.ReadClientId(bits);
			string char_name = xNetwork.ReadString(bits);
			bool login = xNetwork.ReadFlag(bits);
			bool is_party = xNetwork.ReadFlag(bits);
			Print("client_id=" + client_id, "char_name=" + char_name, "login=" + login, "is_party=" + is_party);
		}

		/// <summary>
		/// 서버로부터 수신된 SERVER_IN에 대한 처리
		/// </summary>
		protected virtual void RecvServerIn(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			// This ClientID is what RecvChannelIn and RecvChannelOut compare against to recognise
			// this client's own entries.
			GameClient.ClientID = xNetwork.ReadClientId(bits);
			Print("ClientID:" + GameClient.ClientID);

		}
		/// <summary>
		/// 서버로부터 수신된 CHAT_SERVER_IN에 대한 처리
		/// </summary>
		protected virtual void RecvChatServerIn(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			// Only records that the chat-server entry succeeded; no state changes.
			Print("RecvChatServerIn");
		}

		/// <summary>
		/// 서버로부터 수신된 SERVER_OUT에 대한 처리
		/// </summary>
		protected virtual void RecvServerOut(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			// Only a successful SERVER_OUT closes the connection; a failed one is ignored.
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			// finished
			Disconnect();
		}

		/// <summary>
		/// 서버로부터 수신된 SERVER_NOTICE에 대한 처리
		/// </summary>
		protected virtual void RecvServerNotice(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			// The notice is a single string that is printed and not stored.
			string notice = xNetwork.ReadString(bits);
			Print("Notice:" + notice);
		}

		/// <summary>
		/// 서버로부터 수신된 CLIENT_INFO_DEFAULT에 대한 처리
		/// </summary>
		protected virtual void RecvClientInfoDefault(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			// Id, name and stage are read in order and only printed.
			uint client_id = xNetwork.ReadClientId(bits);
			string char_name = xNetwork.ReadString(bits);
			uint stage_id = xNetwork.ReadStageId(bits);

			Print("client_id=" + client_id, "character_name=" + char_name, "stage_id=" + stage_id);
		}

		/// <summary>
		/// 서버로부터 수신된 CLIENT_CHAT에 대한 처리
		/// </summary>
		protected virtual void RecvClientChat(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			// FAIL_CLIENT_ID is the only failure that gets printed; any other non-success result
			// is dropped silently.
			if (result == xNetwork.eResult.FAIL_CLIENT_ID)
			{
				Print("FAIL_CLIENT_ID");
				return;
			}
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			uint client_id = xNetwork.ReadClientId(bits);
			string char_name = xNetwork.ReadString(bits);
			string message = xNetwork.ReadString(bits);

			Print("client_id=" + client_id, "char_name=" + char_name, "message=" + message);
		}

		/// <summary>
		/// 서버로부터 수신된 CLIENT_LIST에 대한 처리
		/// </summary>
		protected virtual void RecvClientList(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			// The first count is read and discarded only to move the stream forward; the second
			// count bounds the loop.
			xNetwork.ReadClientCount(bits);
			ushort name_count = xNetwork.ReadClientCount(bits);
			// Each entry has five fields in a fixed order: id, name, class, level and the mobile
			// flag.
			for (int i = 0; i < name_count; ++i)
			{
				uint client_id = xNetwork.ReadClientId(bits);
				string char_name = xNetwork.ReadString(bits);
				byte char_class = xNetwork.ReadCharClass(bits);
				byte char_level = xNetwork.ReadCharLevel(bits);
				bool mobile = xNetwork.ReadFlag(bits);

				Print("client_id=" + client_id, "char_name=" + char_name, "char_class=" + char_class, "char_level=" + char_level, "mobile=" + mobile);
			}
		}

		/// <summary>
		/// 서버로부터 수신된 CLIENT_LEVELUP에 대한 처리
		/// </summary>
		protected virtual void RecvClientLevelup(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			Print("levelup");
		}

		/// <summary>
		/// 서버로부터 수신된 CLIENT_FRIEND_REQ
		/// </summary>
		protected virtual void RecvClientFriendReq(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			// Same failure handling as CLIENT_CHAT: FAIL_CLIENT_ID is printed and other failures
			// are ignored.
			if (result == xNetwork.eResult.FAIL_CLIENT_ID)
			{
				Print("FAIL_CLIENT_ID");
				return;
			}
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			// The payload carries two id and name pairs, read one pair after the other.
			uint client_id1 = xNetwork.ReadClientId(bits);
			string char_name1 = xNetwork.ReadString(bits);
			uint client_id2 = xNetwork.ReadClientId(bits);
			string char_name2 = xNetwork.ReadString(bits);
			Print("client_id1=" + client_id1, "char_name1=" + char_name1, "client_id2=" + client_id2, "char_name2=" + char_name2);
		}

		/// <summary>
		/// 서버로부터 수신된 CLIENT_FRIEND_RES에 대한 처리
		/// </summary>
		protected virtual void RecvClientFriendRes(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result == xNetwork.eResult.FAIL_CLIENT_ID)
			{
				Print("FAIL_CLIENT_ID");
				return;
			}
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			// Same two pairs as the request, followed by a flag for whether the friend request was
			// accepted.
			uint client_id1 = xNetwork.ReadClientId(bits);
			string char_name1 = xNetwork.ReadString(bits);
			uint client_id2 = xNetwork.ReadClientId(bits);
			string char_name2 = xNetwork.ReadString(bits);
			bool accept = xNetwork.ReadFlag(bits);
			Print("client_id1=" + client_id1, "char_name1=" + char_name1, "client_id2=" + client_id2, "char_name2=" + char_name2, "accept=" + accept);
		}

		/// <summary>
		/// 서버로부터 수신된 CHANNEL_LIST에 대한 처리
		/// </summary>
		protected virtual void RecvChannelList(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			// The table is rebuilt from scratch, so channels missing from this list disappear. A
			// duplicate id within one list makes AddChannel throw, and OnRecv then logs the error
			// and disconnects.
			RemoveAllChannel();

			// The count is one byte, so 0 to 255 channels. With ids 1, 2 and 5 the printed line is
			// "[3]{1,2,5,}", keeping the trailing comma.
			byte channel_count = xNetwork.ReadChannelCount(bits);
			StringBuilder buffer = new StringBuilder();
			buffer.AppendFormat("[{0}]{{", channel_count);
			for (int i = 0; i < channel_count; ++i)
			{
				byte channel_id = xNetwork.ReadChannelId(bits);
				AddChannel(channel_id, new xChannel(channel_id));
				buffer.AppendFormat("{0},", channel_id);
			}
			buffer.Append('}');
			Print(buffer.ToString());
		}

		/// <summary>
		/// 서버로부터 수신된 CHANNEL_IN에 대한 처리
		/// </summary>
		protected virtual void RecvChannelIn(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			// Nine fields are read in wire order, but only the channel id and the port change any
			// state.
			byte channel_id = xNetwork.ReadChannelId(bits);
			ushort user_count = xNetwork.ReadChannelUserCount(bits);
			uint client_id = xNetwork.ReadClientId(bits);
			string char_name = xNetwork.ReadString(bits);
			byte char_class = xNetwork.ReadCharClass(bits);
			byte char_level = xNetwork.ReadCharLevel(bits);
			bool mobile = xNetwork.ReadFlag(bits);
			uint stage_id = xNetwork.ReadStageId(bits);
			ushort channel_port = xNetwork.ReadPort(bits);
			
			// Only this client's own entry updates ChannelID and ChatPort; entries for other users
			// are only printed.
			if (client_id == GameClient.ClientID)
			{
				GameClient.ChannelID = channel_id;
				ChatPort = channel_port;
			}

			StringBuilder buffer = new StringBuilder();
			buffer.Append("channel_id=");
			buffer.Append(channel_id);
			buffer.Append(",user_count=");
			buffer.Append(user_count);
			buffer.Append(",client_id=");
			buffer.Append(client_id);
			buffer.Append(",char_name=");
			buffer.Append(char_name);
			buffer.Append(",char_class=");
			buffer.Append(char_class);
			buffer.Append(",char_level=");
			buffer.Append(char_level);
			buffer.Append(",mobile=");
			buffer.Append(mobile);
			buffer.Append(",stage_id=");
			buffer.Append(stage_id);
			buffer.Append(",ChatPort=");
			buffer.Append(channel_port);
			Print(buffer.ToString());
		}

		/// <summary>
		/// 서버로부터 수신된 CHANNEL_OUT에 대한 처리
		/// </summary>
		protected virtual void RecvChannelOut(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			uint client_id = xNetwork.ReadClientId(bits);
			// ChannelID is set to 0 when this client leaves; the code uses 0 as the value for not
			// being in a channel.
			if (client_id == GameClient.ClientID)
				GameClient.ChannelID = 0;

			Print("client_id=" + client_id);
		}

		/// <summary>
		/// 서버로부터 수신된 CHANNEL_DATA에 대한 처리
		/// </summary>
		protected virtual void RecvChannelData(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
		}

		/// <summary>
		/// 서버로부터 수신된 CHANNEL_CHAT에 대한 처리
		/// </summary>
		protected virtual void RecvChannelChat(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			// The sender id is read and dropped so that the chat string that follows can be read.
			xNetwork.ReadClientId(bits);
			string chat = xNetwork.ReadString(bits);
			Print(chat);
		}

		/// <summary>
		/// 서버로부터 수신된 PARTY_INVITE_REQ에 대한 처리
		/// </summary>
		protected virtual void RecvPartyInviteReq(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			// Same pattern as the friend request: FAIL_CLIENT_ID is printed and other failures are
			// ignored.
			if (result == xNetwork.eResult.FAIL_CLIENT_ID)
			{
				Print("FAIL_CLIENT_ID");
				return;
			}
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}
			uint client_id = xNetwork.ReadClientId(bits);
			string char_name = xNetwork.ReadString(bits);

			Print("client_id=" + client_id, "char_name=" + char_name);
		}

		/// <summary>
		/// 서버로부터 수신된 PARTY_INVITE_RES에 대한 처리
		/// </summary>
		protected virtual void RecvPartyInviteRes(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result == xNetwork.eResult.FAIL_CLIENT_ID)
			{
				Print("FAIL_CLIENT_ID");
				return;
			}
			// Each party failure code gets its own printed name. Any unlisted failure falls
			// through to the silent return below.
			if (result == xNetwork.eResult.FAIL_PARTY_IN_USER)
			{
				Print("FAIL_PARTY_IN_USER");
				return;
			}
			if (result == xNetwork.eResult.FAIL_PARTY_IN)
			{
				Print("FAIL_PARTY_IN");
				return;
			}
			if (result == xNetwork.eResult.FAIL_PARTY_FIND_FAIL)
			{
				Print("FAIL_PARTY_FIND_FAIL");
				return;
			}
			if (result == xNetwork.eResult.FAIL_PARTY_REQ)
			{
				Print("FAIL_PARTY_REQ");
				return;
			}
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			// The member count is one byte. Each member has five fields, ending with a flag that
			// marks the party master.
			byte party_user_count = xNetwork.ReadPartyUserCount(bits);
			for (int i = 0; i < party_user_count; ++i)
			{
				uint client_id = xNetwork.ReadClientId(bits);
				string char_name = xNetwork.ReadString(bits);
				byte char_class = xNetwork.ReadCharClass(bits);
				byte char_level = xNetwork.ReadCharLevel(bits);
				bool master = xNetwork.ReadFlag(bits);

				Print("client_id=" + client_id, "char_name=" + char_name, "char_class=" + char_class, "char_level=" + char_level, "master=" + master);
			}
		}

		/// <summary>
		/// 서버로부터 수신된 PARTY_OUT에 대한 처리
		/// </summary>
		protected virtual void RecvPartyOut(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			// FAIL_PARTY_OUT is the only failure that gets printed here.
			if (result == xNetwork.eResult.FAIL_PARTY_OUT)
			{
				Print("FAIL_PARTY_OUT");
				return;
			}
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}
			uint client_id = xNetwork.ReadClientId(bits);
			// The second id is the party's master as sent in this packet; it is only printed.
			uint master = xNetwork.ReadClientId(bits);
			Print("client_id=" + client_id, "master=" + master);
		}

		/// <summary>
		/// 서버로부터 수신된 PARTY_CHAT에 대한 처리
		/// </summary>
		protected virtual void RecvPartyChat(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			uint client_id = xNetwork.ReadClientId(bits);
			string chat = xNetwork.ReadString(bits);
			// Printed as two values, without labels.
			Print(client_id, chat);
		}

		/// <summary>
		/// 서버로부터 수신된 PARTY_LOCK에 대한 처리
		/// </summary>
		protected virtual void RecvPartyLock(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
		}

		/// <summary>
		/// 서버로부터 수신된 PARTY_USER_BUSY에 대한 처리
		/// </summary>
		protected virtual void RecvPartyUserBusy(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			// The busy flag sits between the two ids, so this read order has to match the server.
			uint client_id = xNetwork.ReadClientId(bits);
			bool busy = xNetwork.ReadFlag(bits);
			uint master_id = xNetwork.ReadClientId(bits);

			Print("client_id=" + client_id + ",busy=" + busy + ",master_id=" + master_id);
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_IN_REQUEST에 대한 처리
		/// </summary>
		protected virtual void RecvStageInRequest(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			// The party id is stored on GameClient before the rest of the payload is read.
			GameClient.PartyID = xNetwork.ReadPartyId(bits);
			uint client_id = xNetwork.ReadClientId(bits);
			byte party_user_count = xNetwork.ReadPartyUserCount(bits);
			
			Print("party_id=" + GameClient.PartyID + ",ClientID=" + client_id + ",party_user_count=" + party_user_count);
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_IN_ACCEPT에 대한 처리
		/// </summary>
		protected virtual void RecvStageInAccept(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			// Only the stage id is kept. The sender id and the member list are read and discarded.
			GameClient.Stage = xNetwork.ReadStageId(bits);
			xNetwork.ReadClientId(bits);
			byte party_user_count = xNetwork.ReadPartyUserCount(bits);
			for (int i = 0; i < party_user_count; ++i)
			{
				// Each member has three fields: id, name and class.
				xNetwork.ReadClientId(bits);
				xNetwork.ReadString(bits);
				xNetwork.ReadCharClass(bits);
			}
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_USER_IN에 대한 처리
		/// </summary>
		protected virtual void RecvStageUserIn(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			uint client_id = xNetwork.ReadClientId(bits);
			// Only the id of the user who entered is read and printed.
			Print("client_id=" + client_id);
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_USER_OUT에 대한 처리
		/// </summary>
		protected virtual void RecvStageUserOut(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			// No payload is read; success is only acknowledged in the log.
			Print("StageUserOut");
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_USER_MOVE에 대한 처리
		/// </summary>
		protected virtual void RecvStageUserMove(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			uint client_id = xNetwork.ReadClientId(bits);
			// Position is read after the client id, matching the wire order.
			xVector3 pos = xNetwork.ReadStagePos(bits);

			Print(client_id, pos);
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_USER_ATTACK_MONSTER에 대한 처리
		/// </summary>
		protected virtual void RecvStageUserAttackMonster(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			uint client_id = xNetwork.ReadClientId(bits);
			// Monster ids are ushort, while client ids are uint.
			ushort monster_id = xNetwork.ReadMonsterId(bits);

			Print(client_id, monster_id);
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_USER_SKILL_SELF에 대한 처리
		/// </summary>
		protected virtual void RecvStageUserSkillSelf(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			uint client_id = xNetwork.ReadClientId(bits);
			// The skill id follows the client id.
			ushort skill_id = xNetwork.ReadSkillId(bits);

			Print(client_id, skill_id);
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_USER_SKILL_MONSTER에 대한 처리
		/// </summary>
		protected virtual void RecvStageUserSkillMonster(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			uint client_id = xNetwork.ReadClientId(bits);
			ushort skill_id = xNetwork.ReadSkillId(bits);
			// The target count is one byte, so the byte loop index cannot overflow. With targets 7
			// and 9 the printed line ends "monster_ids{7,9,}".
			byte monster_id_count = xNetwork.ReadSkillTargetCount(bits);

			ushort[] monster_ids = new ushort[monster_id_count];
			string str = "";
			str += "client_id=" + client_id;
			str += ",skill_id=" + skill_id;
			str += ",monster_ids{";
			for (byte i = 0; i < monster_id_count; ++i)
			{
				monster_ids[i] = xNetwork.ReadMonsterId(bits);
				str += monster_ids[i] + ",";
			}
			str += "}";

			Print(str);
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_USER_SKILL_POS에 대한 처리
		/// </summary>
		protected virtual void RecvStageUserSkillPos(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			uint client_id = xNetwork.ReadClientId(bits);
			ushort skill_id = xNetwork.ReadSkillId(bits);
			// The target position follows the skill id.
			xVector3 pos = xNetwork.ReadStagePos(bits);

			Print(client_id, skill_id, pos);
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_USER_DAMAGE에 대한 처리
		/// </summary>
		protected virtual void RecvStageUserDamage(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			uint client_id = xNetwork.ReadClientId(bits);
			uint damage = xNetwork.ReadDamage(bits);
			// Two flags come after the damage amount, the noitem flag first and then the dead
			// flag.
			bool noitem = xNetwork.ReadFlag(bits);
			bool dead = xNetwork.ReadFlag(bits);

			Print(client_id, damage, noitem, dead);
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_USER_ITEM_USE_SELF에 대한 처리
		/// </summary>
		protected virtual void RecvStageUserItemUseSelf(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			uint client_id = xNetwork.ReadClientId(bits);
			// Item ids are read as ulong, wider than the other ids.
			ulong item_id = xNetwork.ReadItemId(bits);

			Print(client_id, item_id);
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_USER_TRIGGER_ON에 대한 처리
		/// </summary>
		protected virtual void RecvStageUserTriggerOn(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			uint client_id = xNetwork.ReadClientId(bits);
			// The payload is a client id followed by a string.
			string link_name = xNetwork.ReadString(bits);

			Print(client_id, link_name);
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_MON_IN에 대한 처리
		/// </summary>
		protected virtual void RecvStageMonIn(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			// A leading string is read and dropped before the monster fields.
			xNetwork.ReadString(bits);
			ushort monster_id = xNetwork.ReadMonsterId(bits);
			uint monster_info_id = xNetwork.ReadMonsterInfoId(bits);
			// The spawn position comes last, after the monster's id and info id.
			xVector3 pos = xNetwork.ReadStagePos(bits);

			Print(monster_id, monster_info_id, pos);
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_MON_MOVE에 대한 처리
		/// </summary>
		protected virtual void RecvStageMonMove(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			ushort monster_id = xNetwork.ReadMonsterId(bits);
			// Same layout as a user move, with a ushort monster id in place of the client id.
			xVector3 pos = xNetwork.ReadStagePos(bits);
			
			Print(monster_id, pos);
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_MON_ATTACK_USER에 대한 처리
		/// </summary>
		protected virtual void RecvStageMonAttackUser(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			ushort monster_id = xNetwork.ReadMonsterId(bits);
			// The attacking monster comes first, then the user it targets.
			uint client_id = xNetwork.ReadClientId(bits);

			Print(monster_id, client_id);
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_MON_SKILL_SELF에 대한 처리
		/// </summary>
		protected virtual void RecvStageMonSkillSelf(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			ushort monster_id = xNetwork.ReadMonsterId(bits);
			// Same layout as STAGE_USER_SKILL_SELF, with a monster id in place of the client id.
			ushort skill_id = xNetwork.ReadSkillId(bits);

			Print(monster_id, skill_id);
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_MON_SKILL_ACTOR에 대한 처리
		/// </summary>
		protected virtual void RecvStageMonSkillUser(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			ushort monster_id = xNetwork.ReadMonsterId(bits);
			ushort skill_id = xNetwork.ReadSkillId(bits);
			// The target count is one byte. Each target client id is read in turn so the stream is
			// consumed, but only the monster and skill ids are printed.
			byte client_id_count = xNetwork.ReadSkillTargetCount(bits);
			
			uint[] client_ids = new uint[client_id_count];
			string str = "";
			str += "client_id=" + monster_id;
			str += ",skill_id=" + skill_id;
			str += ",client_ids{";
			for (byte i = 0; i < client_id_count; ++i)
			{
				client_ids[i] = xNetwork.ReadClientId(bits);
			}

			Print(monster_id, skill_id);
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_MON_SKILL_POS에 대한 처리
		/// </summary>
		protected virtual void RecvStageMonSkillPos(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			ushort monster_id = xNetwork.ReadMonsterId(bits);
			ushort skill_id = xNetwork.ReadSkillId(bits);
			// Same layout as STAGE_USER_SKILL_POS, with a monster id in place of the client id.
			xVector3 pos = xNetwork.ReadStagePos(bits);

			Print(monster_id, skill_id, pos);
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_MON_DAMAGE에 대한 처리
		/// </summary>
		protected virtual void RecvStageMonDamage(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
			if (result != xNetwork.eResult.SUCCESS)
			{
				return;
			}

			// The attacker comes first and the damaged monster second, followed by the damage and
			// two flags as in STAGE_USER_DAMAGE.
			uint client_id = xNetwork.ReadClientId(bits);
			ushort monster_id = xNetwork.ReadMonsterId(bits);
			uint damage = xNetwork.ReadDamage(bits);
			bool noitem = xNetwork.ReadFlag(bits);
			bool dead = xNetwork.ReadFlag(bits);

			Print(client_id, monster_id, damage, noitem, dead);
		}

		/// <summary>
		/// 서버로부터 수신된 STAGE_DATA에 대한 처리
		/// </summary>
		protected virtual void RecvStageData(xClient Client, xNetwork.eResult result, xBitStream bits)
		{
		}
		#endregion
	}
}
