// Stand-in for Plugin.Maui.Audio: players made from a stream; Play has no speaker here, so it only counts the plays.
namespace Plugin.Maui.Audio
{
    public interface IAudioPlayer : IDisposable
    {
        double Volume { get; set; }
        void Play();
    }

    public interface IAudioManager
    {
        IAudioPlayer CreatePlayer(Stream audioStream);
    }

    public class AudioManager : IAudioManager
    {
        public static IAudioManager Current { get; } = new AudioManager();

        public IAudioPlayer CreatePlayer(Stream audioStream) => new Player(audioStream);

        sealed class Player(Stream stream) : IAudioPlayer
        {
            public double Volume { get; set; } = 0.5;
            public void Play() => global::Maui.Stubs.Host.Host.Plays++;
            public void Dispose() => stream.Dispose();
        }
    }
}
