namespace renvaZa.Scanner.MobileApp.Devices
{
    /// <summary>
    /// Quantum Scanner Interface
    /// </summary>
    public interface IQuantumScanner
    {        
        /// <summary>
        /// Check if the device support the Quantum Scanner
        /// </summary>
        bool IsSupported { get; }

        /// <summary>
        /// Check if the scanner is attached and connected
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Obtain the current scanner state
        /// </summary>
        QuantumScannerConnectionStates CurrentState { get; }

        /// <summary>
        /// Fires when the scanner connection status is changed
        /// </summary>
        Action<QuantumScannerConnectionStates> ConnectionStatusChanged { get; set; }

        /// <summary>
        /// Attempts to connect the device
        /// </summary>
        void Connect();

        /// <summary>
        /// Attempts to disconnect the device
        /// </summary>
        void Disconnect();
    }

    /// <summary>
    /// Possible Quantum Scaner connection states
    /// </summary>
    public enum QuantumScannerConnectionStates
    {
        /// <summary>
        /// Unknown connection status
        /// </summary>
        Unknown,

        /// <summary>
        /// Connecting to the device
        /// </summary>
        Connecting,

        /// <summary>
        /// Connected to the device
        /// </summary>
        Connected,

        /// <summary>
        /// Disconnected from the device
        /// </summary>
        Disconnected
    }
}
