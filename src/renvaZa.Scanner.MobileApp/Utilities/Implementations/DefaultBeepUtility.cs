/*
 * Plays four short feedback sounds from packaged WAV files, each through its own audio player. The
 * players are created lazily on the first call of any public method, since each one awaits
 * LoadSounds before playing.
 */
namespace renvaZa.Scanner.MobileApp.Utilities.Implementations;

using Plugin.Maui.Audio;

#nullable disable
public class DefaultBeepUtility : IBeepUtility
{
    private readonly IAudioManager _audioManager;
    private bool _loaded = false;
    /// <summary>
    /// Lets only one caller load at a time, so concurrent first calls do not create duplicate
    /// players; later calls see _loaded and return.
    /// </summary>
    private readonly SemaphoreSlim _loading = new(1, 1);

    private IAudioPlayer _error;
    private IAudioPlayer _info;
    private IAudioPlayer _restriction;
    private IAudioPlayer _warning;

    public DefaultBeepUtility(IAudioManager audioManager)
    {
        _audioManager = audioManager ?? throw new ArgumentNullException(nameof(audioManager));
    }
    public async Task Error()
    {
        await LoadSounds();
        _error.Play();
    }

    public async Task Info()
    {
        await LoadSounds();
        _info.Play();
    }

    public async Task Restriction()
    {
        await LoadSounds();
        _restriction.Play();
    }

    public async Task Warning()
    {
        await LoadSounds();
        _warning.Play();
    }

    private async Task LoadSounds()
    {
        await _loading.WaitAsync();
        try
        {
            if(_loaded)
            {
                return;
            }
            // If opening a file or creating a player throws, _loaded stays false and the semaphore
            // is still released, so the next call retries the whole load.
            var errorStream = await FileSystem.OpenAppPackageFileAsync("error.wav");
            var infoStream = await FileSystem.OpenAppPackageFileAsync("info.wav");
            var questionStream = await FileSystem.OpenAppPackageFileAsync("question.wav");
            var warningStream = await FileSystem.OpenAppPackageFileAsync("warning2.wav");

            _error = _audioManager.CreatePlayer(errorStream);
            _info = _audioManager.CreatePlayer(infoStream);
            // The restriction sound is played from question.wav.
            _restriction = _audioManager.CreatePlayer(questionStream);
            _warning = _audioManager.CreatePlayer(warningStream);

            _error.Volume = 1;
            _info.Volume = 1;
            _restriction.Volume = 1;
            _warning.Volume = 1;
            _loaded = true;
        }
        finally
        {
            _loading.Release();
        }
    }
}
