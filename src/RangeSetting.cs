namespace AlsaVik
{
    // 입력 범위 설정
    public class RangeSetting
    {
        // 캐릭터 닉네임 최대 길이
        public const int MAX_NICKNAME_LEN = 12;
    }
}
