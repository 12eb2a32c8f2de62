/*
 * Declares a name and a start time as protected static fields shared by subclasses.
 */
namespace AlsaVik
{
    public class xProfiler
    {
        protected static string s_name;
        protected static double s_start_time;
    }
}
