/*
 * Named short codes for chat phrases and emoticons. The values are not contiguous, phrases and
 * emoticons share one number space, and -1 is Silence.
 */
namespace Assets.Scripts.Pool.Utils
{
    public class ChatMessageList
    {
        public const short Silence = -1;
        public const short Hello = 2;
        public const short NiceShot = 3;
        public const short LuckyShot = 4;
        public const short Mistake = 5;
        public const short GoodGame = 18;
        public const short Thanks = 19;
        public const short EmoticonSadFace = 11;
        public const short EmoticonSmile = 12;
        public const short EmoticonAngry = 16;
        public const short EmoticonThumbUp = 17;
    }
}
