/*
 * Turns a nullable bool into a plain bool, reading null as false.
 */
namespace renvaZa.Infrastructure
{
    public static class BoolExtensions
    {

        public static bool ToBool(this bool? nullableBool) =>
            nullableBool.GetValueOrDefault();
    }
}
