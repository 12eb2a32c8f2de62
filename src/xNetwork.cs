using System;
using System.Net.Sockets;
using System.Text;

namespace AlsaVik
{
    // 네트워크 (클라/서버)
    public class xNetwork : xEntity
    {
        #region 정의

        #region 기본 정의
        // 송신 버퍼 사이즈
        public const ushort MAX_SEND_SOCKET_BUFFER = 8192;

        // 수신 버퍼 사이즈
        public const ushort MAX_RECV_SOCKET_BUFFER = 8192;

        // 업데이트 주기
        public const double SERVER_UPDATE_FREQ = 0.02;
        public const double CLIENT_UPDATE_FREQ = 0.05;

        // 포트 (2byte, 1~65535)
        public const ushort MAX_PORT = 65535;

        // 계정 아이디 (8byte)
        public const ulong MAX_ACCOUNT_ID = ulong.MaxValue;

        // 스킬 대상 제한 수
        public const byte MAX_ACTOR_TARGET = 10;

        // 최대 데미지 수
        public const uint MAX_DAMAGE = 0xFFFFFFFF;

        // 오브젝트 ID (4byte, 0~4294967295)
        public const uint MAX_OBJECT_ID = 0xFFFFFFFF;
        #endregion

        // 네트워크 명령어 (2byte, 0~65535)
        public enum eOrder
        {
            UNKNOWN = 0,

            #region 텔넷 기능
            NETWORK_PING = 1, // 통신 체크
            SERVER_PING,         // 서버 -> 접속 설정
            CLIENT_PING,             // 클라이언트 -> 접속 설정
            TOTAL_PING,         // 전체 유저 -> 접속 설정
            ALIVE,					// 응답 없을 경우 끊김
            SERVER_LOGIN,             // 로그인 요구
            SERVER_ISLOGIN,             // 이미 로그인
            SERVER_IN,             // 서버 접속 (기본정보)
            CHAT_SERVER_IN,             // 채널 서버 접속
            STAGE_SERVER_IN,             // 스테이지 서버 접속
            SERVER_OUT,             // 서버 종료
            CHAT_SERVER_OUT,             // 채널 서버 종료
            STAGE_SERVER_OUT,             // 스테이지 서버 종료
            SERVER_NOTICE,             // 서버 전체 공지
            CLIENT_OUT,             // 연결 종료
            #endregion

            #region 클라이언트 정보
            CLIENT_INFO_DEFAULT,             // 클라이언트 정보 초기화
            CLIENT_INFO_DETAIL,             // 클라이언트 정보 초기화 상세
            CLIENT_CHAT,             // 채팅 (송수신)
            CLIENT_LIST,             // 전체 유저 리스트
            CLIENT_LEVELUP,             // 레벨업 (메시지)
            CLIENT_FRIEND_REQ,             // 친구 요청
            CLIENT_FRIEND_RES,             // 친구 응답
            #endregion

            #region 채널 관리
            CHANNEL_LIST,               // 채널 리스트
            CHANNEL_ADD,                // 채널 만들기 (요청시 서버->클라이언트 응답함)
            CHANNEL_SUB,                // 채널 소멸
            CHANNEL_IN,                 // 채널 입장
            CHANNEL_OUT,                // 채널 퇴장
            CHANNEL_DATA,               // 채널 정보
            CHANNEL_CHAT,               // 그룹 메시지
            #endregion

            #region 파티 관리
            PARTY_LIST,                 // 파티 리스트
            PARTY_COUNT_STAGE,          // 파티 수와 파티 내 스테이지 수.
            PARTY_ADD,                  // 파티 생성
            PARTY_SUB,                  // 파티 제거
            PARTY_INVITE_REQ,           // 파티 초대 요청
            PARTY_INVITE_RES,           // 파티 초대 응답
            PARTY_IN,                   // 파티 입장
            PARTY_OUT,                  // 파티 퇴장
            PARTY_CHAT,                 // 파티장에게 채팅 메시지
            PARTY_LOCK,                 // 파티 잠금
            PARTY_USER_BUSY,            // 파티중 부재중
            #endregion

            #region 스테이지 관리
            STAGE_LIST,                 // 스테이지 리스트
            STAGE_IN_REQUEST,           // 스테이지 입장 요청
            STAGE_IN_ACCEPT,            // 스테이지 입장 승인
            STAGE_USER_IN,              // 같은 스테이지 유저 입장
            STAGE_USER_OUT,             // 같은 스테이지 유저 퇴장
            STAGE_USER_MOVE,            // 유저 이동
            STAGE_USER_ATTACK_MONSTER,  // 몬스터 공격
            STAGE_USER_SKILL_SELF,      // 스킬 사용 (나)
            STAGE_USER_SKILL_MONSTER,   // 스킬 사용 (몬스터)
            STAGE_USER_SKILL_POS,       // 스킬 사용 (장소)
            STAGE_USER_DAMAGE,          // 데미지 받음 (스킬,몬스터)
            STAGE_USER_ITEM_USE_SELF,   // 아이템 사용
            STAGE_USER_TRIGGER_ON,      // 트리거 발동
            STAGE_MON_IN,               // 같은 스테이지 몬스터 입장
            STAGE_MON_MOVE,             // 몬스터 이동 (추적,배회)
            STAGE_MON_ATTACK_USER,      // 유저 공격
            STAGE_MON_SKILL_SELF,       // 스킬 사용 (나)
            STAGE_MON_SKILL_ACTOR,      // 스킬 사용 (유저, 몬스터)
            STAGE_MON_SKILL_POS,        // 스킬 사용 (장소)
            STAGE_MON_DAMAGE,           // 데미지 받음 (스킬,유저)
            STAGE_DATA,                 // 스테이지 정보
            #endregion

            #region 오브젝트 관리
            OBJECT_CREATE,              // 오브젝트 생성
            OBJECT_DELETE,              // 오브젝트 소멸
            OBJECT_UPDATE,              // 오브젝트 갱신
            #endregion

            MAX_ORDER
        };

        // 네트워크 결과 (1byte, 0~255)
        public enum eResult
        {
            UNKNOWN = 0,

            SUCCESS,				        // 성공

            // 네트워크 Ping
            FAIL_NETWORK_VERSION,		// 네트워크 버전이 서로 상이함.

            // 서버 Ping
            FAIL_SERVER_VERSION,		// 서버 버전이 서로 상이함.
            FAIL_CLIENT_VERSION,		// 클라이언트 버전이 서로 상이함.

            // 서버 로그인
            FAIL_ACCOUNT_FIND_FAIL,	    // 계정이 존재하지 않음.

            FAIL_CHANNEL_CHAT,          // 채팅 불가

            FAIL_SERVER_LOGIN_REFUSE,   // 서버 로그인 거절
            FAIL_CLIENT_CONNECT_SERVER_POLICY, // 서버 연결 정책 위배
            FAIL_CLIENT_CONNECT_SERVER, // 서버 연결 실패
            FAIL_CLIENT_ID,             // 존재하지 않는 클라이언트 ID

            // 채널 관리
            FAIL_CHANNEL_MAX_CHANNEL,   // 채널수 초과
            FAIL_CHANNEL_MAX_USER,      // 채널 인원 초과
            FAIL_CHANNEL_FIND_FAIL,     // 모집가능한 채널 없음
            FAIL_CHANNEL_IN_USER,       // 이미 채널에 입장함.

            // 파티 관리
            FAIL_PARTY_MAX_PARTY,       // 파티수 초과
            FAIL_PARTY_MAX_USER,        // 파티 인원 초과
            FAIL_PARTY_FIND_FAIL,       // 모집가능한 파티 없음
            FAIL_PARTY_IN_USER,         // 이미 파티에 입장함.
            FAIL_PARTY_REQ,             // 파티 있는 경우 요청 불가
            FAIL_PARTY_IN,              // 파티에 입장 불가
            FAIL_PARTY_OUT,             // 파티에 퇴장 불가

            // 스테이지 관리
            FAIL_STAGE_IN,              // 스테이지에 입장 불가
            FAIL_STAGE_OUT,             // 스테이지에 퇴장 불가

            MAX_RESULT
        };

        // 크립토그램
        static private string s_data_iv_hex = "0123456789ABCDEF";
        static private string s_data_key_hex = "0123456789ABCDEF0123456789ABCDEF";
        static private byte[] s_data_iv = new byte[xCryptogram.SIZE_IV];
        static private byte[] s_data_key = new byte[xCryptogram.SIZE_KEY];
        static public void SetCryptogram(string data_iv, string data_key)
        {
            s_data_iv_hex = data_iv;
            s_data_key_hex = data_key;

            s_data_iv = Encoding.Default.GetBytes(data_iv);
            s_data_key = Encoding.Default.GetBytes(data_key);
        }

        protected static ulong s_send_bytes = 0;
        protected static ulong s_recv_bytes = 0;

        // 데이터 스트림 암호화
        private string m_data_iv_hex = "0123456789ABCDEF";
        private string m_data_key_hex = "0123456789ABCDEF0123456789ABCDEF";
        private byte[] m_data_iv = new byte[xCryptogram.SIZE_IV];
        private byte[] m_data_key = new byte[xCryptogram.SIZE_KEY];
        public void SetDataCryptogram(string data_iv, string data_key)
        {
            m_data_iv_hex = data_iv;
            m_data_key_hex = data_key;

            m_data_iv = Encoding.Default.GetBytes(data_iv);
            m_data_key = Encoding.Default.GetBytes(data_key);
        }
        #endregion

        #region 속성
        // 식별자 명
        public string ShortName { get; protected set; }

        // 업데이트 주기
        public double UpdateFreq { get; protected set; }

        // 데이터를 암호화하여 전송한다.
        public bool UseCryptogram { get; set; }

        // 데이터 스트림 암호화
        public byte[] DataIV
        {
            get { return m_data_iv; }
        }

        // 데이터 스트림 암호화
        public byte[] DataKey
        {
            get { return m_data_key; }
        }
        #endregion

        #region 생성자
        public xNetwork()
        {
            ShortName = GetType().ToString();

            SetDataCryptogram(s_data_iv_hex, s_data_key_hex);
        }

        public xNetwork(string name, string short_name)
            : base(name)
        {
            ShortName = short_name;

            SetDataCryptogram(s_data_iv_hex, s_data_key_hex);
        }
        #endregion

        #region Socket 옵션 설정
        protected void SetSocketOption(Socket Socket, bool Server, bool Blocking)
        {
            Socket.SendBufferSize = MAX_SEND_SOCKET_BUFFER;
            Socket.ReceiveBufferSize = MAX_RECV_SOCKET_BUFFER;
            Socket.NoDelay = true;

            if (Server == true)
            {
                Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(true, 3));
                UpdateFreq = SERVER_UPDATE_FREQ;
            }
            else
            {
                Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(true, 3));
                UpdateFreq = CLIENT_UPDATE_FREQ;
            }

            Socket.Blocking = Blocking;

            Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        }
        #endregion

        #region Write
        public static void WriteOrder(xBitStream bits, eOrder value)
        {
            bits.Write((ushort)value, (ushort)eOrder.MAX_ORDER);
        }

        public static void WriteResult(xBitStream bits, eResult value)
        {
            bits.Write((byte)value, (byte)eResult.MAX_RESULT);
        }

        public static void WriteString(xBitStream bits, string value)
        {
            bits.Write(value);
        }

        public static void WriteFlag(xBitStream bits, bool value)
        {
            bits.Write(value);
        }

        public static void WritePort(xBitStream bits, uint value)
        {
            bits.Write(value, MAX_PORT);
        }

        public static void WriteClientId(xBitStream bits, uint value)
        {
            bits.Write(value, MAX_ID);
        }

        public static void WriteClientCount(xBitStream bits, ushort value)
        {
            bits.Write(value, ushort.MaxValue);
        }

        public static void WriteCharClass(xBitStream bits, byte value)
        {
            bits.Write(value, (byte)xUserCharacter.eClass.MAX_CLASS); // 4종류 클래스
        }

        public static void WriteCharLevel(xBitStream bits, byte value)
        {
            bits.Write(value, (byte)xUserCharacter.MAX_CHARACTER_LEVEL);
        }

        public static void WriteAccountId(xBitStream bits, ulong value)
        {
            bits.Write(value, MAX_ACCOUNT_ID);
        }

        public static void WriteChannelCount(xBitStream bits, byte value)
        {
            bits.Write(value, xChannel.MAX_CHANNEL);
        }

        public static void WriteChannelId(xBitStream bits, byte value)
        {
            bits.Write(value, xChannel.MAX_CHANNEL_ID);
        }

        public static void WriteChannelUserCount(xBitStream bits, ushort value)
        {
            bits.Write(value, xChannel.MAX_CHANNEL_USER);
        }

        public static void WritePartyCount(xBitStream bits, ushort value)
        {
            bits.Write(value, xParty.MAX_PARTY);
        }

        public static void WritePartyId(xBitStream bits, uint value)
        {
            bits.Write(value, xEntity.MAX_ID);
        }

        public static void WritePartyUserCount(xBitStream bits, byte value)
        {
            bits.Write(value, xParty.MAX_PARTY_USER);
        }

        public static void WriteStageCount(xBitStream bits, ushort value)
        {
            bits.Write(value, xStage.MAX_STAGE);
        }

        public static void WriteStageId(xBitStream bits, uint value)
        {
            bits.Write(value, xStage.MAX_STAGE_ID);
        }

        public static void WriteMonsterId(xBitStream bits, ushort value)
        {
            bits.Write(value, xMonster.MAX_MONSTER_ID);
        }

        public static void WriteMonsterInfoId(xBitStream bits, uint value)
        {
            bits.Write(value, xMonster.MAX_MONSTER_INFO_ID);
        }

        public static void WriteTriggerId(xBitStream bits, ushort value)
        {
            bits.Write(value, xTrigger.MAX_TRIGGER_ID);
        }

        public static void WriteSkillId(xBitStream bits, ushort value)
        {
            bits.Write(value, xUserSkill.MAX_SKILL_ID);
        }

        public static void WriteItemId(xBitStream bits, UInt64 value)
        {
            bits.Write(value, xUserItem.MAX_ITEM_ID);
        }

        public static void WriteItemInfoId(xBitStream bits, UInt32 value)
        {
            bits.Write(value, xItemInfo.MAX_ITEMINFO_ID);
        }

        public static void WriteItemInfoIds(xBitStream bits, UInt32[] value)
        {
            bits.Write(value, xItemInfo.MAX_ITEMINFO_ID);
        }

        public static void WriteStagePos(xBitStream bits, xVector3 pos)
        {
            bits.Write(pos.x, xStage.MAX_STAGE_POS, xStage.MAX_STAGE_POS_POINT);
            bits.Write(pos.y, xStage.MAX_STAGE_POS, xStage.MAX_STAGE_POS_POINT);
            bits.Write(pos.z, xStage.MAX_STAGE_POS, xStage.MAX_STAGE_POS_POINT);
        }

        public static void WriteDamage(xBitStream bits, uint value)
        {
            bits.Write(value, MAX_DAMAGE);
        }

        public static void WriteSkillTargetCount(xBitStream bits, byte value)
        {
            bits.Write(value, MAX_ACTOR_TARGET);
        }
        #endregion

        #region Read
        public static eOrder ReadOrder(xBitStream bits)
        {
            ushort value;
            bits.Read(out value, (ushort)eOrder.MAX_ORDER);

            return (eOrder)value;
        }

        public static eResult ReadResult(xBitStream bits)
        {
            byte value;
            bits.Read(out value, (byte)eResult.MAX_RESULT);

            return (eResult)value;
        }

        public static string ReadString(xBitStream bits)
        {
            string value;
            bits.Read(out value);

            return value;
        }

        public static bool ReadFlag(xBitStream bits)
        {
            bool value;
            bits.Read(out value);

            return value;
        }

        public static ushort ReadPort(xBitStream bits)
        {
            ushort value;
            bits.Read(out value, MAX_PORT);

            return value;
        }

        public static uint ReadClientId(xBitStream bits)
        {
            uint value;
            bits.Read(out value, xEntity.MAX_ID);

            return value;
        }

        public static ushort ReadClientCount(xBitStream bits)
        {
            ushort value;
            bits.Read(out value, ushort.MaxValue);

            return value;
        }

        public static byte ReadCharClass(xBitStream bits)
        {
            byte value;
            bits.Read(out value, (byte)xUserCharacter.eClass.MAX_CLASS);

            return value;
        }

        public static byte ReadCharLevel(xBitStream bits)
        {
            byte value;
            bits.Read(out value, (byte)xUserCharacter.MAX_CHARACTER_LEVEL);

            return value;
        }

        public static ulong ReadAccountId(xBitStream bits)
        {
            ulong value;
            bits.Read(out value, MAX_ACCOUNT_ID);

            return value;
        }

        public static byte ReadChannelCount(xBitStream bits)
        {
            byte value;
            bits.Read(out value, xChannel.MAX_CHANNEL);

            return value;
        }

        public static byte ReadChannelId(xBitStream bits)
        {
            byte value;
            bits.Read(out value, xChannel.MAX_CHANNEL_ID);

            return value;
        }

        public static ushort ReadChannelUserCount(xBitStream bits)
        {
            ushort value;
            bits.Read(out value, xChannel.MAX_CHANNEL_USER);

            return value;
        }

        public static ushort ReadPartyCount(xBitStream bits)
        {
            ushort value;
            bits.Read(out value, xParty.MAX_PARTY);

            return value;
        }

        public static uint ReadPartyId(xBitStream bits)
        {
            uint value;
            bits.Read(out value, xEntity.MAX_ID);

            return value;
        }

        public static byte ReadPartyUserCount(xBitStream bits)
        {
            byte value;
            bits.Read(out value, xParty.MAX_PARTY_USER);

            return value;
        }

        public static ushort ReadStageCount(xBitStream bits)
        {
            ushort value;
            bits.Read(out value, xStage.MAX_STAGE);

            return value;
        }

        public static uint ReadStageId(xBitStream bits)
        {
            uint value;
            bits.Read(out value, xStage.MAX_STAGE_ID);

            return value;
        }

        public static ushort ReadMonsterId(xBitStream bits)
        {
            ushort value;
            bits.Read(out value, xMonster.MAX_MONSTER_ID);

            return value;
        }

        public static uint ReadMonsterInfoId(xBitStream bits)
        {
            uint value;
            bits.Read(out value, xMonster.MAX_MONSTER_INFO_ID);

            return value;
        }

        public static ushort ReadTriggerId(xBitStream bits)
        {
            ushort value;
            bits.Read(out value, xTrigger.MAX_TRIGGER_ID);

            return value;
        }

        public static ushort ReadSkillId(xBitStream bits)
        {
            ushort value;
            bits.Read(out value, xUserSkill.MAX_SKILL_ID);

            return value;
        }

        public static UInt64 ReadItemId(xBitStream bits)
        {
            UInt64 value;
            bits.Read(out value, xUserItem.MAX_ITEM_ID);

            return value;
        }

        public static UInt32 ReadItemInfoId(xBitStream bits)
        {
            UInt32 value;
            bits.Read(out value, xItemInfo.MAX_ITEMINFO_ID);

            return value;
        }

        public static UInt32[] ReadItemInfoIds(xBitStream bits, byte count)
        {
            UInt32[] value = new UInt32[count];

            bits.Read(value, xItemInfo.MAX_ITEMINFO_ID);

            return value;
        }

        public static xVector3 ReadStagePos(xBitStream bits)
        {
            xVector3 value = new xVector3();

            bits.Read(out value.x, xStage.MAX_STAGE_POS, xStage.MAX_STAGE_POS_POINT);
            bits.Read(out value.y, xStage.MAX_STAGE_POS, xStage.MAX_STAGE_POS_POINT);
            bits.Read(out value.z, xStage.MAX_STAGE_POS, xStage.MAX_STAGE_POS_POINT);

            return value;
        }

        public static uint ReadDamage(xBitStream bits)
        {
            uint value;
            bits.Read(out value, MAX_DAMAGE);

            return value;
        }

        public static byte ReadSkillTargetCount(xBitStream bits)
        {
            byte value;
            bits.Read(out value, MAX_ACTOR_TARGET);

            return value;
        }
        #endregion

        #region Debug

        #region Log
        public override void Log(params object[] values)
        {
            xDebug.Log(string.Format("{0}|{1}|{2}> {3}", xTime.GmtNow_ToString(), ShortName, ID, xObject.ValueToString(values)));
        }
        #endregion

        #region Print
        public override void Print(params object[] values)
        {
            xConsole.WriteColor(string.Format("{0}|{1}|{2} > {3}", xTime.GmtNow_ToString(), ShortName, ID, xObject.ValueToString(values)), System.ConsoleColor.White, System.ConsoleColor.Black);
        }
        #endregion

        #region Warning
        public override void Warning(params object[] values)
        {
            xConsole.WriteColor(string.Format("{0}|{1}|{2} > {3}", xTime.GmtNow_ToString(), ShortName, ID, xObject.ValueToString(values)), System.ConsoleColor.DarkYellow, System.ConsoleColor.Black);
        }
        #endregion

        #region Error
        public override void Error(params object[] values)
        {
            xConsole.WriteColor(string.Format("{0}|{1}|{2}|{3} > {4}", xTime.GmtNow_ToString(), ShortName, ID, xDebug.CallFunctionPos(2), xObject.ValueToString(values)), System.ConsoleColor.Red, System.ConsoleColor.Black);
        }
        #endregion

        #endregion
    }
}
