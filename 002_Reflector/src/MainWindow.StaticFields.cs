/*
 * Holds state shared across MainWindow's partial files as static fields: registry key and value
 * names for projecting to the PC, two routed commands, flags and selections for recording,
 * streaming, voice-over and webcam, and layout-update flags. It also implements one server-wrapper
 * callback explicitly by handing its arguments to the window's own method of the same name.
 */
using AppLimit.NetSparkle;

using Newtonsoft.Json;

using Reflector.Properties;

using RFServerWrapper;

using Zaltefen;

using System.IO.Pipes;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

using ZaltefenWPFObjects;

namespace Reflector
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>

  public partial class MainWindow : Window, IRFServerWrapperCallback, ISQLicenseValidationCallback
  {
    #region Global Variable Declaration
    /// <summary>
    /// Each Key string is a registry path, and the string after it names a value under that path.
    /// </summary>
    private static string MiracastPlayToReceiverKey = @"Software\Microsoft\PlayToReceiver";
    private static string MiracastPlayToReceiverAutoEnabledValue = "AutoEnabled";
    private static string WindowsConnectKey = @"SOFTWARE\Policies\Microsoft\Windows\Connect";
    private static string WindowsConnectAllowProjectionKey = "AllowProjectionToPC";

    /// <summary>
    /// Command bindings match a RoutedCommand by instance, so these static objects must stay the
    /// same ones used in bindings.
    /// </summary>
    public static RoutedCommand FullScreenCommand = new RoutedCommand();
    
    public static RoutedCommand ShowHideCommand = new RoutedCommand();

    #region Recording

    private static DeviceWindow DeviceWindowThatStoppedRecording = null;

    internal static bool InProcessOfDisablingClassHub = false;
    internal static bool IsClassHubEnabled = false;
    internal static bool IsLiveStreaming = false;
    internal static bool IsRecording = false;

    #endregion //Recording

    internal static bool IsUpdatingLayout = false;

    #region Audio/Webcam
    
    internal static bool IsVoiceOverOn = false;
    internal static bool IsWebcamOn = false;
    internal static LiveStreamData LiveStreamDataInstance = null;
    internal static RFWinAudioInputDevice SelectedAudioInputDevice = null;
    internal static RFWinWebcamDevice SelectedWebcamDevice = null;
    #endregion //Audio/Webcam

    #region Skin/Settings
    internal static bool UpdateDeviceWindowLayoutForceArrange = false;
    #endregion //Skin/Settings
    #endregion //Global Variable Declaration

    /// <summary>
    /// The arguments go through by ref, so whatever the class's own method writes to the buffer,
    /// size and dimensions reaches the caller.
    /// </summary>
    void IRFServerWrapperCallback.RFServerWrapperRecorderNeedsSkinTheme(string skinName, ref byte[] skinData, ref int skinDataSize, ref int skinWidth, ref int skinHeight)
    {
      RFServerWrapperRecorderNeedsSkinTheme(skinName, ref skinData, ref skinDataSize, ref skinWidth, ref skinHeight);
    }
  }
}
