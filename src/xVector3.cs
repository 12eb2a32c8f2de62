/*
 * A three-component float vector that starts at zero by default. Zero builds a new instance on
 * every read, so a caller can change it without affecting any other caller.
 */
namespace AlsaVik
{
    public class xVector3 : xObject
    {
        public const float EPSILON = 0.00001f;

        public xVector3 Zero
        {
            get
            {
                return new xVector3();
            }
        }

        public float x;
        public float y;
        public float z;

        public xVector3()
            : this(0, 0, 0)
        {
        }

        public xVector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }


    }
}
