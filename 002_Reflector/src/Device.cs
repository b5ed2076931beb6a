/*
 * Wraps a client connection from RFServerWrapper, or a remembered device with no connection, as a
 * set of properties that notify on change. Most getters read through to the client and return
 * fixed fallbacks when none is attached, while RememberedId, RememberedName and the remembered
 * window position stand in for a disconnected device. Setting Client replaces the connection,
 * caches a converted name and calls NotifyPropertyChanged for each derived client property, so
 * bound views refresh together. Width and height getters swap the client's sides depending on
 * rotation, forced orientation and streaming state. A static dictionary keyed by device Id holds
 * per-device frame visibility shared by all instances, falling back to a global setting, and that
 * choice decides which icon is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using System.Windows.Threading;
using System.IO;
using System.Windows.Media.Animation;
using System.Reflection;
using ZaltefenWPFObjects;
using System.Runtime.InteropServices;
using RFServerWrapper;

namespace Reflector
{
    /// <summary>
    /// Each settable property stores its backing field and then calls the inherited
    /// NotifyPropertyChanged with its own name. Read-only derived properties have no setters, so
    /// the setters they depend on, such as Client, Frame and HasClassHubProperties, name them
    /// explicitly.
    /// </summary>
    public class Device : ZaltefenBaseClass
    {
        private ImageSource _AlbumArtworkImageSource;
        /// <summary>
        /// Static and shared by every Device, and read through the instance property
        /// OSRequiresListBoxSpacer. Assigning this field calls no NotifyPropertyChanged, so a
        /// binding keeps the value it first read until something else notifies it.
        /// </summary>
        public static Boolean OSREQUIRESLISTBOXSPACER = false;
        private double _AudioLoaded;
        private string _AudioAlbum;
        private string _AudioArtist;
        private string _AudioTrackName;
        /// <summary>
        /// Null for a device that is only remembered or has no connection yet; every Client* getter
        /// checks it and returns a fixed fallback instead of reading through.
        /// </summary>
        private RFWinClientConnection _Client;
        private DeviceStates _DeviceState;
        private DeviceFrame _Frame;
        private bool _HasClassHubProperties;
        private bool _IsDeviceEmphasized;
        private bool _IsPromptResultRemembered;
        private bool _IsRecording;
        /// <summary>
        /// Cache behind Name: filled from the client's name by the Client setter, or from
        /// RememberedName or the frame's type name by the Name getter while no client is attached.
        /// </summary>
        private string _Name;
        private ImageSource _PreviewImageSource;
        private string _RememberedId;
        private string _RememberedName;
        private double _StreamHeight;
        private double _StreamWidth;
        private bool _WindowShouldWaitForPixelBuffer;
        private double _VideoDuration;
        private double _VideoLoaded;
        private double _VideoPosition;

        public bool IsDebugDevice;

        //This is a duplicate of whether an option for this device's window is to have a frame or not. 
        //It is only updated in DeviceFrame.xaml.cs, not in the options so there may be a consistency issue...
        public static Dictionary<string, bool> DeviceFrameStates; 


        /// <summary>
        /// Both this and the pre-fullscreen scaling start from ReflectorSettings.GetDefaultScaling,
        /// evaluated once when the instance is created, so later changes to the default do not
        /// reach existing devices.
        /// </summary>
        private DeviceScaling.Scalings _Scaling = ReflectorSettings.GetDefaultScaling();
        public DeviceScaling.Scalings Scaling
        {
            get
            {
                return _Scaling;
            }
            set
            {
                _Scaling = value;
                NotifyPropertyChanged("Scaling");
            }
        }


        public Nullable<bool> SwitchForFrameLessContent = null;

        #region - Properties -

        public ImageSource AlbumArtworkImageSource
        {
            get { return _AlbumArtworkImageSource; }
            set
            {
                _AlbumArtworkImageSource = value;  
                NotifyPropertyChanged("AlbumArtworkImageSource");
            }
        }
       
        public double AudioLoaded
        {
            get { return _AudioLoaded; }
            set
            {
                _AudioLoaded = value;
                NotifyPropertyChanged("AudioLoaded");
            }
        }

        public string AudioAlbum
        {
            get { return _AudioAlbum; }
            set
            {
                _AudioAlbum = value;
                NotifyPropertyChanged("AudioAlbum");
            }
        }

        public string AudioArtist
        {
            get { return _AudioArtist; }
            set
            {
                _AudioArtist = value;
                NotifyPropertyChanged("AudioArtist");
            }
        }

        public string AudioTrackName
        {
            get { return _AudioTrackName; }
            set
            {
                _AudioTrackName = value;
                NotifyPropertyChanged("AudioTrackName");
            }
        }

        public string ClassHubUserId
        {
            get
            {
                return null;
            }
        }

        public string ClassHubUserName
        {
            get
            {
                return null;
            }
        }

        public string ClassHubUserAvatarUrl
        {
            get
            {
                return null;
            }
        }

        public string ClassHubUserAvatar
        {
            get
            {
                return null;
            }
        }

        public RFWinClientConnection Client
        {
            get
            {
                return _Client;
            }
            // The client's Name is read right after the assignment, so the value must be non-null;
            // the constructor that takes a client skips this setter when given null.
            set
            {
                _Client = value;
                NotifyPropertyChanged("Client");
                // The name is cached here, converted by ZaltefenConversion.ConvertSpecialChars
                // with true as its second argument, because the Name getter only rebuilds _Name
                // while no client is attached.
                _Name = ZaltefenConversion.ConvertSpecialChars(_Client.Name, true);
                // These getters have no setters of their own and compute their values from
                // _Client, so they are notified by name here; a new derived Client* property needs
                // its name added to this list to refresh with the connection.
                NotifyPropertyChanged("ClientConnectionDeviceType");
                NotifyPropertyChanged("ClientCurrentlyStreaming");
                NotifyPropertyChanged("ClientHeight");
                NotifyPropertyChanged("ClientIndex");
                NotifyPropertyChanged("ClientOrientation");
                NotifyPropertyChanged("ClientRotation");
                NotifyPropertyChanged("ClientWidth");
                NotifyPropertyChanged("DeviceCategory");
                NotifyPropertyChanged("DeviceInfo");
                NotifyPropertyChanged("Id");
                NotifyPropertyChanged("ClientInitialWidth");
                NotifyPropertyChanged("ClientInitialHeight");
                NotifyPropertyChanged("ClientCurrentWidth");
                NotifyPropertyChanged("ClientCurrentHeight");
                NotifyPropertyChanged("Name");
                NotifyPropertyChanged("ClientDeviceStartupVisibility");
                NotifyPropertyChanged("ClientIsEmphasized");
                NotifyPropertyChanged("ClientIsVisible");
                NotifyPropertyChanged("ClientScaleMode");
                NotifyPropertyChanged("ClientForcedOrientation");
                NotifyPropertyChanged("ClientDeviceFrameString");
                
            }
        }

        /// <summary>
        /// Falls back to DeviceTypeUnknown without a client, which DeviceCategory then maps to the
        /// Unknown category.
        /// </summary>
        public RFWinClientDeviceType ClientConnectionDeviceType
        {
            get
            {
                if(_Client==null)
                {
                    return RFWinClientDeviceType.DeviceTypeUnknown;
                }
                return _Client.DeviceType;
            }
        }

        /// <summary>
        /// Without a client this reports video and audio rather than audio only, so
        /// IsStreamingAudioOnly and DisplayText treat a disconnected device as not audio-only.
        /// </summary>
        public RFServerWrapperCurrentlyStreaming ClientCurrentlyStreaming
        {
            get
            {
                if (_Client == null)
                {
                    return RFServerWrapperCurrentlyStreaming.CurrentlyStreamingVideoAndAudio;
                }
                return (RFServerWrapperCurrentlyStreaming)_Client.CurrentlyStreaming;
            }
        }

        public string ClientDeviceFrameString
        {
            get
            {
                if (_Client == null)
                {
                    return null;
                }
                return _Client.DeviceFrameString;
            }
        }

        /// <summary>
        /// Height of the picture as currently turned. It is 0 without a client, and with
        /// InitialOrientation 0 it is the raw Height whatever the rotation. Example: Width 1920,
        /// Height 1080, InitialOrientation 1, ForcedOrientation 0 and Rotation 90 give 1920 here
        /// and 1080 from ClientCurrentWidth.
        /// </summary>
        public int ClientCurrentHeight
        {
            get
            {
                if (_Client == null)
                {
                    return 0;
                }
                if (_Client.InitialOrientation != 0)
                {
                    // The sides swap when ForcedOrientation is 0 and Rotation is 90, -90, 270 or
                    // -1, or when ForcedOrientation is 1 or 2 whatever Rotation holds; Math.Abs
                    // folds 90 and -90 into one test.
                    if (((_Client.ForcedOrientation == 0) && ((Math.Abs(_Client.Rotation) == 90) || (_Client.Rotation == 270) || (_Client.Rotation == -1))) || 
                        (_Client.ForcedOrientation == 1) ||
                        (_Client.ForcedOrientation == 2))
                    {
                        return _Client.Width;
                    }
                }
                return _Client.Height;
            }
        }

        /// <summary>
        /// Mirror of ClientCurrentHeight with the same swap condition, so the two always trade
        /// places together. A change to that condition has to be made in both getters to keep width
        /// and height consistent.
        /// </summary>
        public int ClientCurrentWidth
        {
            get
            {
                if (_Client == null)
                {
                    return 0;
                }
                if (_Client.InitialOrientation != 0)
                {
                    if (((_Client.ForcedOrientation == 0) && ((Math.Abs(_Client.Rotation) == 90) || (_Client.Rotation == 270) || (_Client.Rotation == -1))) ||
                        (_Client.ForcedOrientation == 1) ||
                        (_Client.ForcedOrientation == 2))
                    {
                        return _Client.Height;
                    }
                }
                return _Client.Width;
            }
        }

        public int ClientDeviceStartupVisibility
        {
            get
            {
                if (_Client == null)
                {
                    return 0;
                }
                return _Client.ClientDeviceStartupVisibility;
            }
        }

        /// <summary>
        /// Without a client this is the portrait member, while ClientOrientation returns the enum's
        /// zero value instead.
        /// </summary>
        public RFServerWrapperDeviceOrientation ClientForcedOrientation
        {
            get
            {
                if (_Client == null)
                {
                    return RFServerWrapperDeviceOrientation.DeviceOrientationPortrait;
                }
                return (RFServerWrapperDeviceOrientation)_Client.ForcedOrientation;
            }
        }

        public int ClientForcedRotation
        {
            get
            {
                if (_Client == null)
                {
                    return 0;
                }
                return _Client.ForcedRotation;
            }
        }

        /// <summary>
        /// Both pixel-buffer flags read straight from the client and are false without one.
        /// </summary>
        public bool ClientHasMirroringPixelBuffer
        {
            get
            {
                if (_Client == null)
                {
                    return false;
                }
                return _Client.MirroringHasPixelBuffer;
            }
        }

        public bool ClientHasVideoPixelBuffer
        {
            get
            {
                if (_Client == null)
                {
                    return false;
                }
                return _Client.VideoHasPixelBuffer;
            }
        }

        /// <summary>
        /// Works differently from ClientCurrentHeight: it returns -1 rather than 0 with no client,
        /// and swaps only while DeviceState is StreamingVideo and ClientRotation is 90 or -90,
        /// ignoring forced and initial orientation. Example: Width 1280, Height 720, StreamingVideo
        /// and Rotation -90 give 1280; the same client while Mirroring gives 720.
        /// </summary>
        public int ClientHeight
        {
            get
            {
                if (_Client == null)
                {
                    return -1;
                }
                if ((DeviceState == DeviceStates.StreamingVideo) && (Math.Abs(ClientRotation) == 90))
                {
                   return _Client.Width;
                }
                return _Client.Height; 
            }
        }

        /// <summary>
        /// -1 without a client, which then appears in IdAlternate, DeviceInfo and ToString.
        /// </summary>
        public int ClientIndex
        {
            get
            {
                if (_Client == null)
                {
                    return -1;
                }
                return _Client.Index;
            }
        }

        /// <summary>
        /// Initial width and height are passed through unchanged, with no rotation applied, and are
        /// 0 without a client.
        /// </summary>
        public int ClientInitialHeight
        {
            get
            {
                if (_Client == null)
                {
                    return 0;
                }
                return _Client.InitialHeight;
            }
        }

        public int ClientInitialWidth
        {
            get
            {
                if (_Client == null)
                {
                    return 0;
                }
                return _Client.InitialWidth;
            }
        }

        public bool ClientIsVisible
        {
            get
            {
                if (_Client == null)
                {
                    return false;
                }
                return _Client.IsVisible;
            }
        }

        //For handling sharing of devices outside of Reflector, easier than adding a scattered check to several places when checking if a device should be visible
        public bool ClientIsVisibleAndIsNotStreamingAudioOnly
        {
            get
            {
                // True only with a client that reports IsVisible and is not streaming audio only;
                // a disconnected device is never counted here because ClientIsVisible falls back
                // to false.
                if((ClientIsVisible) && !IsStreamingAudioOnly)
                {
                    return true;
                }
                return false;
            }
        }

        public bool ClientIsEmphasized
        {
            get
            {
                if (_Client == null)
                {
                    return false;
                }
                return _Client.IsEmphasized;
            }
        }

        /// <summary>
        /// Returns the enum's zero value when no client is attached, since the constant 0 converts
        /// implicitly to any enum. Otherwise it directly casts the client's integer, with no range
        /// check.
        /// </summary>
        public RFServerWrapperDeviceOrientation ClientOrientation
        {
            get
            {
                if(_Client==null)
                {
                    return 0;
                }
                return (RFServerWrapperDeviceOrientation)_Client.Orientation;
            }
        }

        public int ClientRotation
        {
            get
            {
                if (_Client == null)
                {
                    return 0;
                }
                return _Client.Rotation;
            }
        }

        public int ClientScaleMode
        {
            get
            {
                if (_Client == null)
                {
                    return 0;
                }
                return _Client.ScaleMode;
            }
        }
        private DeviceScaling.Scalings _PreFullscreenScaling = ReflectorSettings.GetDefaultScaling();
        /// <summary>
        /// Holds the scaling to return to after full screen. The cast runs both ways without a
        /// range check, so any integer is stored and read back unchanged even if no Scalings member
        /// has that value. Neither direction raises a change notification.
        /// </summary>
        public Int32 PreFullScreenClientScaleMode
        {
            get 
            {
                return (int)_PreFullscreenScaling;
            }
            set 
            {
                _PreFullscreenScaling = (DeviceScaling.Scalings)value;
            }
        }


        /// <summary>
        /// Counterpart of ClientHeight with the same StreamingVideo and 90-degree condition; with
        /// no client both return -1.
        /// </summary>
        public int ClientWidth
        {
            get
            {
                if (_Client == null)
                {
                    return -1;
                }
                if ((DeviceState == DeviceStates.StreamingVideo) && (Math.Abs(ClientRotation) == 90))
                {
                    return _Client.Height;
                }
                return _Client.Width;
            }
        }

        /// <summary>
        /// Recomputed on every read from ClientConnectionDeviceType, so its value depends only on
        /// Client, which is why the Client setter notifies DeviceCategory.
        /// </summary>
        public DeviceFrame.DeviceCategories DeviceCategory {
            get
            {
                return GetDeviceCategoryByClientConnectionDeviceType(ClientConnectionDeviceType);
            }
        }

        /// <summary>
        /// Built from Name, Id and ClientIndex on each read. A null Name or Id concatenates as an
        /// empty string, so a device remembered as "Phone" with no Id and no client gives "Name:
        /// Phone ID:  Index: -1".
        /// </summary>
        public string DeviceInfo
        {
            get
            {
                string Info = "Name: " + Name;
                Info += " ID: " + Id;
                Info += " Index: " + ClientIndex.ToString();
                return Info;
            }
        }

        public DeviceStates DeviceState
        {
            get
            {
                return _DeviceState;
            }
            set
            {
                _DeviceState = value;
                NotifyPropertyChanged("DeviceState");
            } 
        }

        /// <summary>
        /// Chooses the label in order: the ClassHub user name when HasClassHubProperties is set,
        /// then artist and track while streaming audio only with a non-empty artist, otherwise
        /// Name.
        /// </summary>
        public string DisplayText
        {
            get
            {
                if (HasClassHubProperties)
                {
                    return ClassHubUserName;
                }
                else if ((ClientCurrentlyStreaming == RFServerWrapperCurrentlyStreaming.CurrentlyStreamingAudioOnly) && 
                         (!string.IsNullOrEmpty(AudioArtist)))
                {
                    // Example: artist "Band" with track "Song" gives "Band - Song"; with an empty
                    // or null track it gives just "Band".
                    return AudioArtist + (string.IsNullOrEmpty(AudioTrackName) ? "" : " - " + AudioTrackName);
                }
                return Name;
            }
        }

        /// <summary>
        /// Same choice as DisplayText without the audio branch, so it stays on the device name
        /// while audio metadata changes.
        /// </summary>
        public string DisplayTextNoAudioInfo
        {
            get
            {
                if (HasClassHubProperties)
                {
                    return ClassHubUserName;
                }
                return Name;
            }
        }


        public DeviceFrame Frame
        {
            get
            {
                return _Frame;
            }
            // HasIcon, HasIconMenu and IconSource are computed from Frame, so they are notified
            // together with it.
            set
            {
                _Frame = value;

                NotifyPropertyChanged("Frame");
                NotifyPropertyChanged("HasIcon");
                NotifyPropertyChanged("HasIconMenu");
                NotifyPropertyChanged("IconSource");
            }
        }

        public bool HasAlbumArtwork
        {
            get
            {
                if(AlbumArtworkImageSource != null)
                {
                    return true;
                }
                return false;
            }
        }

        public bool HasClassHubProperties
        {
            get
            {
                return _HasClassHubProperties;
            }
            // The ClassHub getters and both display texts are computed from this flag, so they are
            // all notified after it changes.
            set
            {
                _HasClassHubProperties = value;
                NotifyPropertyChanged("HasClassHubProperties");
                NotifyPropertyChanged("ClassHubUserId");
                NotifyPropertyChanged("ClassHubUserName");
                NotifyPropertyChanged("ClassHubUserAvatarUrl");
                NotifyPropertyChanged("ClassHubUserAvatar");
                NotifyPropertyChanged("DisplayText");
                NotifyPropertyChanged("DisplayTextNoAudioInfo");
            }
        }

        /// <summary>
        /// Tests the frame's own IconSource, not this object's IconSource. A preview image alone
        /// therefore does not make HasIcon true, and a hidden frame still counts as having an icon.
        /// </summary>
        public bool HasIcon
        {
            get
            {
                if ((Frame != null) && (Frame.IconSource != null))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// False without an icon. With one, the menu is offered for every frame device type except
        /// Unknown, MacDesktop and PCDesktop.
        /// </summary>
        public bool HasIconMenu
        {
            get
            {
                if(!HasIcon)
                {
                    return false;
                }
                switch (Frame.DeviceType)
                {
                    case (DeviceFrame.DeviceTypes.Unknown):
                    case (DeviceFrame.DeviceTypes.MacDesktop):
                    case (DeviceFrame.DeviceTypes.PCDesktop):
                    {
                        return false;
                    }
                    default:
                    {
                        return true; 
                    }
                }
            }
        }

        public ImageSource IconSource
        {
            get
            {
                //For when a non-null peview image is set, suggesting that it should be used as the preview.
                //only set during MirroServerService startup/animation, for when we have an image of the "placeholder device frame picture" and do not want to load a frame yet.
                if (_PreviewImageSource != null)
                {
                    return PreviewImageSource;
                }


                // After a preview image, the order is: null when there is no frame, then the
                // screen-only image when IsFrameShown is false, and finally the frame's own icon.
                if(Frame == null)
                {
                    return null;
                }

                //Use Screen only icon if Do Not Show Frame is set
                if (!IsFrameShown)
                {
                    // The screen-only image is loaded from a pack URI built from the executing
                    // assembly's name. A new BitmapFrame is created on every read while the frame
                    // is hidden, including reads from ToString.
                    return BitmapFrame.Create(new Uri(@"pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/Screen ONLY/screen-only.png", UriKind.RelativeOrAbsolute));
                }

                return Frame.IconSource;
            }
        }

        public string Id
        {
            get
            {
                // Prefers the client's Id and falls back to RememberedId when there is no client
                // or the client's Id is null or empty.
                if ((_Client == null) && (!String.IsNullOrEmpty(RememberedId)))
                {
                    return RememberedId;
                }
                // Reached without a client only when RememberedId is null or empty, which is the
                // only path that yields null.
                if (_Client == null)
                {
                    return null;
                }
                if ((_Client != null) && (String.IsNullOrEmpty(_Client.Id)) && (!String.IsNullOrEmpty(RememberedId)))
                {
                    return RememberedId;
                }
                // A client whose Id is empty and with no RememberedId returns that empty value, so
                // callers test with String.IsNullOrEmpty as IdAlternate does.
                return _Client.Id;
            }
        }

        //Id can be empty for android devices until the android app works to not crash withou the TLV_Id. Need alternate id in that case.
        public string IdAlternate
        {
            get
            {
                // Falls back to index and name joined by an underscore when Id is null or empty.
                // Example: ClientIndex 3 and Name "Tablet" give "3_Tablet"; with no client the
                // index part is -1.
                if (String.IsNullOrEmpty(Id))
                {
                    return ClientIndex.ToString() + "_" + Name;
                }
                return Id;
            }
        }

        public bool IsDeviceEmphasized
        {
            get
            {
                return _IsDeviceEmphasized;
            }
            set
            {
                _IsDeviceEmphasized = value;
                NotifyPropertyChanged("IsDeviceEmphasized");
            }
        }

        /// <summary>
        /// True once any frame has been assigned. It reads _Frame directly and has no change
        /// notification of its own.
        /// </summary>
        public bool IsFrameRemembered
        {
            get
            {
                if (_Frame != null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// A per-device entry in the static DeviceFrameStates, keyed by Id, overrides the global
        /// ReflectorSettings.ShowFrame. A null Id, an unset dictionary or a missing key all fall
        /// back to the global setting. AddDeviceFrameState fills the dictionary and notifies this
        /// property.
        /// </summary>
        public bool IsFrameShown
        {
            get
            {
                if ((Id == null) || (DeviceFrameStates == null) || (!DeviceFrameStates.ContainsKey(Id)))
                {
                    return ReflectorSettings.ShowFrame;
                }
                return DeviceFrameStates[Id];
            }
        }

        public bool IsLocalDevice
        {
            get
            {
                // Only the Webcam and LocalDisplay categories count as local. Both are derived
                // from the client's device type, so a disconnected device maps to Unknown and is
                // never local.
                if ((DeviceCategory == DeviceFrame.DeviceCategories.Webcam) || (DeviceCategory == DeviceFrame.DeviceCategories.LocalDisplay))
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsPromptResultRemembered
        {
            get
            {
                return _IsPromptResultRemembered;
            }
            set
            {
                _IsPromptResultRemembered = value;
                NotifyPropertyChanged("IsPromptResultRemembered");
            }
        }

        public bool IsRecording
        {
            get
            {
                return _IsRecording;
            }
            set
            {
                _IsRecording = value;
                NotifyPropertyChanged("IsRecording");
            }
        }

        public bool IsStreamingAudioOnly
        {
            get
            {
                if(ClientCurrentlyStreaming == RFServerWrapperCurrentlyStreaming.CurrentlyStreamingAudioOnly)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsWebcam
        {
            get
            {
                if (DeviceCategory == DeviceFrame.DeviceCategories.Webcam)
                {
                    return true;
                }
                return false;
            }
        }
        
        public string Name
        {
            get
            {
                //Get name for all the "default" devices, unknown client because not connected
                if (_Client == null)
                {
                    // While no client is attached, RememberedName wins over the frame's type name,
                    // and each read writes the chosen value into _Name. If neither is available,
                    // _Name keeps whatever it already holds.
                    if (RememberedName != null)
                    {
                        _Name = RememberedName;
                    }
                    else if (Frame != null)
                    {
                        _Name = DeviceFrame.GetDeviceTypeName(Frame.DeviceType, false);
                    }
                }
                // With a client attached this is the converted name cached by the Client setter.
                return _Name;
            }
        }

        /// <summary>
        /// Instance wrapper so bindings on a Device can reach the static flag.
        /// </summary>
        public bool OSRequiresListBoxSpacer
        {
            get
            {
                return OSREQUIRESLISTBOXSPACER;
            }
        }

        public ImageSource PreviewImageSource
        {
            get
            {
                return _PreviewImageSource;
            }
            set 
            {
                // IconSource gives a non-null preview priority over the frame, so it is notified
                // together with the preview.
                _PreviewImageSource = value;
                NotifyPropertyChanged("PreviewImageSource");
                NotifyPropertyChanged("IconSource");
            }
        }

        private PromptResults _PromptResult = PromptResults.NotYetPrompted;
        public PromptResults PromptResult
        {
            get
            {
                return _PromptResult;
            }
            set
            {
                _PromptResult = value;
                NotifyPropertyChanged("PromptResult");
            }
        }

        public string RememberedId
        {
            get
            {
                return _RememberedId;
            }
            set
            {
                _RememberedId = value;
                NotifyPropertyChanged("RememberedId");
            }
        }

        /// <summary>
        /// Both remembered window coordinates start as NaN rather than 0. double.IsNaN separates an
        /// unset value from a real coordinate of 0, and any ordering comparison with NaN is false.
        /// </summary>
        private double _RememberedDeviceWindowLeft = Double.NaN;
        public double RememberedDeviceWindowLeft
        {
            get
            {
                return _RememberedDeviceWindowLeft;
            }
            set 
            {
                _RememberedDeviceWindowLeft = value;
                NotifyPropertyChanged("RememberedDeviceWindowLeft");
            }
        }

        private double _RememberedDeviceWindowTop = Double.NaN; 
        public double RememberedDeviceWindowTop
        {
            get
            {
                return _RememberedDeviceWindowTop;
            }
            set
            {
                _RememberedDeviceWindowTop = value;
                NotifyPropertyChanged("RememberedDeviceWindowTop");
            }
        }

        public string RememberedName
        {
            get
            {
                return _RememberedName;
            }
            set
            {
                _RememberedName = value;
                // Name is notified as well because the Name getter substitutes RememberedName
                // while no client is attached.
                NotifyPropertyChanged("Name");
                NotifyPropertyChanged("RememberedName");
            }
        }

        /// <summary>
        /// Compares the rotation-adjusted ClientCurrentWidth and ClientCurrentHeight. Equal sides
        /// give false, as does a missing client. Example: a current size of 1920 by 1080 gives
        /// true.
        /// </summary>
        public bool ShouldBeLandscapeOrientation
        {
            get
            {
                if(_Client==null)
                {
                    return false;
                }
                if(ClientCurrentWidth > ClientCurrentHeight)
                {
                    return true;
                }
                return false;
            }
        }

        public double StreamHeight 
        {
            get
            {
                return _StreamHeight;
            }
            set
            {
                _StreamHeight = value;
                NotifyPropertyChanged("StreamHeight");
            }
        }

        public double StreamWidth
        {
            get
            {
                return _StreamWidth;
            }
            set
            {
                _StreamWidth = value;
                NotifyPropertyChanged("StreamWidth");
            }
        }

        public bool WindowShouldWaitForPixelBuffer
        {
            get
            {
                return _WindowShouldWaitForPixelBuffer;
            }
            set
            {
                _WindowShouldWaitForPixelBuffer = value;
                NotifyPropertyChanged("WindowShouldWaitForPixelBuffer");
            }
        }

        public double VideoDuration
        {
            get
            {
                return _VideoDuration;
            }
            set
            {
                _VideoDuration = value;
                NotifyPropertyChanged("VideoDuration");
            }
        }

        public double VideoLoaded
        {
            get
            {
                return _VideoLoaded;
            }
            set
            {
                _VideoLoaded = value;
                NotifyPropertyChanged("VideoLoaded");
            }
        }

        public double VideoPosition
        {
            get
            {
                return _VideoPosition;
            }
            set
            {
                _VideoPosition = value;
                NotifyPropertyChanged("VideoPosition");
            }
        }

        /// <summary>
        /// Starts at the stopped state until a setter assigns another.
        /// </summary>
        private RFServerWrapperAirPlayHTTPVideoClientState _VideoState = RFServerWrapperAirPlayHTTPVideoClientState.AirPlayVideoStateStopped;
        public RFServerWrapperAirPlayHTTPVideoClientState VideoState
        {
            get
            {
                return _VideoState;
            }
            set
            {
                _VideoState = value;
                NotifyPropertyChanged("VideoState");
            }
        }

        #endregion - Properties - 

        #region - Enums - 

        /// <summary>
        /// Among the getters here, only ClientHeight and ClientWidth read DeviceState, and they
        /// react to StreamingVideo alone.
        /// </summary>
        public enum DeviceStates
        {
            NotFullyConnected,
            FullyConnected,
            StreamingAudio,
            Mirroring,
            StreamingVideo
        }

        /// <summary>
        /// PromptResult starts at NotYetPrompted; this class itself assigns none of the other
        /// members.
        /// </summary>
        public enum PromptResults
        {
            ApprovedAndShown,
            ApprovedAndHidden,
            NotYetPrompted,
            Disconnected
        }

        #endregion

        #region - Initialization
        /// <summary>
        /// Leaves _Client null, so every Client* getter returns its fallback and Name and Id come
        /// from remembered values or the frame.
        /// </summary>
        public Device()
        {

        }

        /// <summary>
        /// A null client returns early and leaves the object as the parameterless constructor
        /// would. Otherwise the Client setter caches the name and raises the change notifications.
        /// </summary>
        public Device(RFWinClientConnection client)
        {
            if (client == null)
            {
                return;
            }
            Client = client;
        }
        #endregion

        /// <summary>
        /// Single-line text summary. A null or empty Name or Id is shown as "[null]", and the size
        /// values are the ClientHeight and ClientWidth variants, -1 with no client.
        /// </summary>
        public override string ToString()
        {
            string NameText = Name;
            if (String.IsNullOrEmpty(NameText))
            {
                NameText = "[null]";
            }
            string IdText = Id;
            if (String.IsNullOrEmpty(IdText))
            {
                IdText = "[null]";
            }
            string Output = "Device";
            Output += ", Name: " + (NameText == null ? "[null]" : NameText);
            Output += ", Id: " + (IdText == null ? "[null]" : IdText);
            Output += ", Index: " + ClientIndex.ToString();
            Output += ", ClientIsVisible: " + ClientIsVisible.ToString();
            Output += ", ClientHeight: " + ClientHeight.ToString();
            Output += ", ClientWidth: " + ClientWidth.ToString();
            Output += ", ClientRotation: " + ClientRotation.ToString();
            Output += ", ClientCurrentlyStreaming: " + ClientCurrentlyStreaming.ToString();
            Output += ", ClientConnectionDeviceType: " + ClientConnectionDeviceType.ToString();
            Output += ", Frame: " + ((Frame == null) ? "[null]" : Frame.ToString());
            Output += ", HasIcon: " + HasIcon.ToString();
            Output += ", HasIconMenu: " + HasIconMenu.ToString();
            Output += ", IconSource: " + ((IconSource == null) ? "[null]" : IconSource.ToString());
            Output += ", HasClassHubProperties: " + HasClassHubProperties.ToString();
            Output += ", ClassHubUserId: " + ((ClassHubUserId == null) ? "[null]" : ClassHubUserId);
            Output += ", ClassHubUserName: " + ((ClassHubUserName == null) ? "[null]" : ClassHubUserName);
            Output += ", ClassHubUserAvatarUrl: " + ((ClassHubUserAvatarUrl == null) ? "[null]" : ClassHubUserAvatarUrl);
            
            return Output;
        }

        //This method updates the dictionary used to say whether the device frames, and their setting menu states, should be visible or not 
        //Basically only updated on frame changes in the DeviceFrame.xaml.cs file
        public static void AddDeviceFrameState(Device device, bool isFrameShown)
        {
            // Created lazily on first use, which is why IsFrameShown also accepts a null
            // dictionary.
            if (DeviceFrameStates == null)
            {
                DeviceFrameStates = new Dictionary<string, bool>();
            }
            // Removing before Add keeps one entry per Id, because Add throws on an existing key. A
            // null device.Id makes these dictionary calls throw ArgumentNullException.
            if (DeviceFrameStates.ContainsKey(device.Id))
            {
                DeviceFrameStates.Remove(device.Id);
            }
            DeviceFrameStates.Add(device.Id, isFrameShown);
            // IconSource is computed from IsFrameShown, so both are notified, but only on this
            // device; other Device instances with the same Id read the new entry without being
            // notified.
            device.NotifyPropertyChanged("IsFrameShown");
            device.NotifyPropertyChanged("IconSource");
        }

        /// <summary>
        /// Mapping from the client's device type to a frame category. Each listed type gets its own
        /// category except the grouped cases below, and any unlisted type, DeviceTypeUnknown
        /// included, gives Unknown.
        /// </summary>
        public static DeviceFrame.DeviceCategories GetDeviceCategoryByClientConnectionDeviceType(RFWinClientDeviceType ClientConnectionDeviceType)
        {
            switch (ClientConnectionDeviceType)
            {
                case (RFWinClientDeviceType.DeviceTypeIPad):
                {
                    return DeviceFrame.DeviceCategories.iPad;
                }
                case (RFWinClientDeviceType.DeviceTypeIPadAir):
                {
                    return DeviceFrame.DeviceCategories.iPadAir;
                }
                case (RFWinClientDeviceType.DeviceTypeIPadmini):
                {
                    return DeviceFrame.DeviceCategories.iPadmini;
                }
                case (RFWinClientDeviceType.DeviceTypeIPadPro):
                {
                    return DeviceFrame.DeviceCategories.iPadPro;
                }
                case (RFWinClientDeviceType.DeviceTypeIPadPro9_7):
                {
                    return DeviceFrame.DeviceCategories.iPadPro9_7;
                }
                case (RFWinClientDeviceType.DeviceTypeIPhone4):
                {
                    return DeviceFrame.DeviceCategories.iPhone4;
                }
                case (RFWinClientDeviceType.DeviceTypeIPhone5):
                {
                    return DeviceFrame.DeviceCategories.iPhone5;
                }
                case (RFWinClientDeviceType.DeviceTypeIPhone5c):
                {
                    return DeviceFrame.DeviceCategories.iPhone5c;
                }
                case (RFWinClientDeviceType.DeviceTypeIPhone5s):
                {
                    return DeviceFrame.DeviceCategories.iPhone5s;
                }
                case (RFWinClientDeviceType.DeviceTypeIPhoneSE):
                {
                    return DeviceFrame.DeviceCategories.iPhoneSe;
                }
                case (RFWinClientDeviceType.DeviceTypeIPhone6):
                {
                    return DeviceFrame.DeviceCategories.iPhone6;
                }
                case (RFWinClientDeviceType.DeviceTypeIPhone6Plus):
                {
                    return DeviceFrame.DeviceCategories.iPhone6Plus;
                }
                case (RFWinClientDeviceType.DeviceTypeIPhone6S):
                {
                    return DeviceFrame.DeviceCategories.iPhone6s;
                }
                case (RFWinClientDeviceType.DeviceTypeIPhone6SPlus):
                {
                    return DeviceFrame.DeviceCategories.iPhone6sPlus;
                }
                case (RFWinClientDeviceType.DeviceTypeIPhone7):
                {
                    return DeviceFrame.DeviceCategories.iPhone7;
                }
                case (RFWinClientDeviceType.DeviceTypeIPhone7Plus):
                {
                    return DeviceFrame.DeviceCategories.iPhone7Plus;
                }
                case (RFWinClientDeviceType.DeviceTypeIPod):
                {
                    return DeviceFrame.DeviceCategories.iPod;
                }
                // These three client types share one category.
                case (RFWinClientDeviceType.DeviceTypeCastStick):
                case (RFWinClientDeviceType.DeviceTypeCastBox):
                case (RFWinClientDeviceType.DeviceTypeAndroidOther):
                {
                    return DeviceFrame.DeviceCategories.ChromecastAndroid;
                }
                // Both desktop types map to Desktop, which IsLocalDevice does not count as local.
                case (RFWinClientDeviceType.DeviceTypePC):
                case (RFWinClientDeviceType.DeviceTypeMac):
                {
                    return DeviceFrame.DeviceCategories.Desktop;
                }
                case (RFWinClientDeviceType.DeviceTypeWebcam):
                {
                    return DeviceFrame.DeviceCategories.Webcam;
                }
                case (RFWinClientDeviceType.DeviceTypeLocalDisplay):
                {
                    return DeviceFrame.DeviceCategories.LocalDisplay;
                }
                default:
                {
                    return DeviceFrame.DeviceCategories.Unknown;
                }
            }
        }

        /// <summary>
        /// Only the two landscape members return true; every other value, portrait ones included,
        /// returns false. Unlike ShouldBeLandscapeOrientation, it looks at a reported orientation
        /// rather than at the lengths of the sides.
        /// </summary>
        public static bool CheckOrientationIsLandscape(RFServerWrapperDeviceOrientation orientation)
        {
            switch(orientation)
            {
                case RFServerWrapperDeviceOrientation.DeviceOrientationLandscapeLeft:
                case RFServerWrapperDeviceOrientation.DeviceOrientationLandscapeRight:
                    return true;
                default:
                    return false;
            }
        }

    }

}
