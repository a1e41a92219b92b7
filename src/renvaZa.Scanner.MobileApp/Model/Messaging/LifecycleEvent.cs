/*
 * Describes a lifecycle change as a cycle name string, offering seven shared static instances for
 * the usual names plus Create or the constructor for any other.
 */
namespace renvaZa.Scanner.MobileApp.Model.Messaging
{
    /// <summary>
    /// Messages emitted whenever the Activity life cycle (Android) or app life cycle (iOS) changes
    /// </summary>
    public class LifecycleEvent
    {
        /// <summary>
        /// No equality override exists, so two events with the same Cycle text but built separately
        /// are distinct objects.
        /// </summary>
        public static LifecycleEvent Activated = Create("Activated");
        public static LifecycleEvent Created = Create("Created");
        public static LifecycleEvent Backgrounding = Create("Backgrounding");
        public static LifecycleEvent Deactivated = Create("Deactivated");
        public static LifecycleEvent Destroying = Create("Destroying");
        public static LifecycleEvent Resumed = Create("Resumed");
        public static LifecycleEvent Stopped = Create("Stopped");

        public static LifecycleEvent Create(string cycle)
        {
            return new LifecycleEvent(cycle);
        }

        public LifecycleEvent(string cycle)
        {
            Cycle = cycle;
        }

        public string Cycle { get; set; }
    }
}
