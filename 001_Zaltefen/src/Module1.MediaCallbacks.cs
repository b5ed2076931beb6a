/*
 * Native server, renderer and device callbacks arrive here and are turned into updates of managed
 * client state plus notifications to the wrapper's callback interface. Nearly every callback
 * receives a context pointer that must come from GCHandle.ToIntPtr on a live RFServerWrapper
 * handle; the callback recovers the wrapper from it and asks GetNativeCallback for the listener.
 * Frame, disable and pixel-buffer callbacks find the RFWinClientConnection by client index, in
 * several cases creating and adding it when missing. They then drive either the classic D3D render
 * manager or the Win78 one, chosen by useClassicRenderer. The CurrentlyStreaming field records
 * whether a client is streaming audio, mirroring or video, and a change notification fires only
 * when that value actually changes. Smaller helpers at the end deal with COM notification clients,
 * camera capture start and stop, splitting 64-bit values and resetting pixel-buffer planes.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal partial class Module1 {
    /// <summary>
    /// OnMirroringSetClientFrame compares this value with RFServerGetDeviceType, and a client
    /// reporting exactly this type gets no mirroring frame handling at all.
    /// </summary>
    private const ulong LocalCameraDeviceType = 536870912UL;
    /// <summary>
    /// These values are stored in client.CurrentlyStreaming and passed to
    /// RFServerWrapperClientDidChangeStreamingState. Each setup or disable path writes one of them
    /// and notifies only when it differs from the stored value, so a repeated event produces no
    /// second notification.
    /// </summary>
    private const int StreamingAudio = 1;
    private const int StreamingMirroring = 2;
    private const int StreamingVideo = 3;
    /// <summary>
    /// When client.ForcedOrientation is zero, the frame callbacks create a renderer directly. Any
    /// other value sends them through SetClientForcedOrientation instead.
    /// </summary>
    private const int NoForcedOrientation = 0;
    /// <summary>
    /// OnMirroringSetClientFrame writes these codes into client.Orientation when it translates
    /// _RFServerDeviceOrientation. Any orientation other than portrait top, portrait bottom or
    /// landscape right falls back to the landscape-left code.
    /// </summary>
    private const int WrapperOrientationPortraitTop = 1;
    private const int WrapperOrientationPortraitBottom = 2;
    private const int WrapperOrientationLandscapeLeft = 3;
    private const int WrapperOrientationLandscapeRight = 4;
    /// <summary>
    /// This is a count of wide characters, so each temporary name buffer is malloc'd as 2048 *
    /// sizeof(char) = 4096 bytes. The last slot is forced to '\0' after conversion so that new
    /// string(char*) stops inside the buffer.
    /// </summary>
    private const int NameBufferLength = 2048;

    /// <summary>
    /// Runs when a client's mirroring stream ends. For the classic renderer it destroys that
    /// client's mirroring renderer, then clears IsMirroringSetup. If audio is still set up, it
    /// moves the streaming state back to audio. When audio is not set up, CurrentlyStreaming is
    /// left as it was.
    /// </summary>
    internal static unsafe void OnMirroringDisableClient(_RFServer* server, int clientIndex, void* context) {
        Debug.WriteLine("RFServerMirroringDidDisableClient");
        RFServerWrapper.RFServerWrapper wrapper;
        RFServerWrapper.RFWinClientConnection client;
        RFServerWrapper.RFWinClientConnection streamingClient;
        // GCHandle.FromIntPtr requires an IntPtr produced by GCHandle.ToIntPtr for a handle that
        // has not been freed. The cast of Target throws InvalidCastException if the handle holds
        // some other type.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        wrapper = (RFServerWrapper.RFServerWrapper)handle.Target;
        if (wrapper.useClassicRenderer) {
            RFD3DRenderManagerDestroyMirroringRenderer(wrapper.classicRenderManager, clientIndex);
        }
        // Looking up the client and creating it when missing ensures the flag write below always
        // has an object. A client created here is appended to wrapper.clients so that later
        // lookups by the same index can find it.
        client = wrapper.GetClientWithIndex(clientIndex);
        if (client == null) {
            client = new RFServerWrapper.RFWinClientConnection(server, clientIndex);
            wrapper.clients.Add(client);
        }
        client.IsMirroringSetup = false;
        if (client.IsAudioSetup) {
            // The client is looked up again by index. The audio state is written and announced
            // only when the stored state differs, so a second disable for the same client sends
            // nothing.
            streamingClient = wrapper.GetClientWithIndex(clientIndex);
            if ((streamingClient != null) && streamingClient.CurrentlyStreaming != StreamingAudio) {
                streamingClient.CurrentlyStreaming = StreamingAudio;
                wrapper.GetNativeCallback().RFServerWrapperClientDidChangeStreamingState(clientIndex, StreamingAudio);
            }
        }
    }

    /// <summary>
    /// Handles a mirroring frame description for a client. It derives the effective size and
    /// orientation and refreshes the name and device type of an already known client. It then
    /// stores the geometry, un-blanks the renderer, and either builds a renderer or reapplies a
    /// forced orientation. Finally it notifies the listener, marks mirroring as set up and switches
    /// the streaming state to mirroring.
    /// </summary>
    internal static unsafe void OnMirroringSetClientFrame(_RFServer* server, int width, int height, int xInset, int yInset, int rotation, _RFServerDeviceOrientation orientation, _SQString* name, int clientIndex, void* context) {
        if (RFServerGetDeviceType(server, clientIndex) != LocalCameraDeviceType) {
            Debug.WriteLine("RFServerMirroringDidSetClientFrame");
            Zaltefen.Logger.D(string.Concat(new object[] { "[WRAPPER] Mirroring set frame - client: ", clientIndex, ", width: ", width, ", height: ", height, ", xInset: ", xInset, ", yInset: ", yInset, ", rotation: ", rotation, ", orientation: ", Convert.ToString((int)orientation) }));
            RFServerWrapper.RFWinClientConnection client;
            RFServerWrapper.RFServerWrapper wrapper;
            _RFServerDeviceOrientation effectiveOrientation;
            int rendererRotation;
            RFServerWrapper.RFWinClientConnection streamingClient;
            char* nameBuffer;
            int effectiveHeight;
            int effectiveWidth;
            ulong deviceType;
            HWND__* mirroringHwnd;
            ulong validDeviceTypes;
            // The listener is fetched once here and reused for the frame notification further
            // down.
            GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
            wrapper = (RFServerWrapper.RFServerWrapper)handle.Target;
            RFServerWrapper.IRFServerWrapperCallback nativeCallback = wrapper.GetNativeCallback();
            effectiveOrientation = orientation;
            effectiveWidth = width;
            effectiveHeight = height;
            // Only an unknown orientation is replaced. Rotations of 90 and 270 swap width and
            // height; for example, 1920x1080 at 90 becomes 1080x1920 with PortraitTop. A rotation
            // of 180 keeps the size and gives LandscapeRight. Any other rotation, 0 included,
            // falls through to the inset test. A known orientation leaves width and height
            // untouched.
            if (orientation == _RFServerDeviceOrientation.RFServerDeviceOrientationUnknown) {
                switch (rotation) {
                    case 90: {
                            effectiveWidth = height;
                            effectiveHeight = width;
                            effectiveOrientation = _RFServerDeviceOrientation.RFServerDeviceOrientationPortraitTop;
                            break;
                        }
                    case 180: {
                            effectiveOrientation = _RFServerDeviceOrientation.RFServerDeviceOrientationLandscapeRight;
                            break;
                        }
                    case 270: {
                            effectiveWidth = height;
                            effectiveHeight = width;
                            effectiveOrientation = _RFServerDeviceOrientation.RFServerDeviceOrientationPortraitBottom;
                            break;
                        }
                    default: {
                            // With no usable rotation, the orientation comes from the inset
                            // content area, width minus both x insets against height minus both y
                            // insets. For example, 1080x1920 with insets 0 gives 1080 <= 1920,
                            // which maps to PortraitTop. A square area also maps to PortraitTop.
                            if (width - xInset * 2 <= height - yInset * 2) {
                                effectiveOrientation = _RFServerDeviceOrientation.RFServerDeviceOrientationPortraitTop;
                            }
                            else {
                                effectiveOrientation = _RFServerDeviceOrientation.RFServerDeviceOrientationLandscapeLeft;
                            }
                            break;
                        }
                }
            }
            // A client created here skips the name, device type and ValidFrames refresh in the
            // else branch; only a client that already existed gets those values updated from the
            // server.
            client = wrapper.GetClientWithIndex(clientIndex);
            if (client == null) {
                client = new RFServerWrapper.RFWinClientConnection(server, clientIndex);
                wrapper.clients.Add(client);
            }
            else {
                if (name != null) {
                    // A null name leaves the existing client.Name unchanged. Otherwise the name is
                    // converted into a heap buffer, copied into a managed string and freed before
                    // leaving the block.
                    nameBuffer = (char*)malloc((uint)(NameBufferLength * sizeof(char)));
                    nameBuffer[0] = '\0';
                    SQStringToWChar(name, nameBuffer, NameBufferLength);
                    nameBuffer[NameBufferLength - 1] = '\0';
                    client.Name = new string(nameBuffer);
                    free(nameBuffer);
                }
                // OldDeviceType is overwritten only when the reported type differs from the stored
                // one. A repeat with the same type keeps the earlier previous value.
                deviceType = RFServerGetDeviceType(server, clientIndex);
                if ((ulong)client.DeviceType != deviceType) {
                    client.OldDeviceType = client.DeviceType;
                }
                client.DeviceType = (RFServerWrapper.RFWinClientDeviceType)deviceType;
                // ValidFrames receives whatever RFServerGetValidDeviceTypes reports for this
                // client, unchanged.
                validDeviceTypes = RFServerGetValidDeviceTypes(server, clientIndex);
                client.ValidFrames = validDeviceTypes;
            }
            // Width and Height hold the effective and possibly swapped size, while InitialWidth
            // and InitialHeight keep the raw values. The renderer calls below use the raw width,
            // height and rotation. InitialOrientation stores the incoming orientation even when it
            // was unknown.
            client.Width = effectiveWidth;
            client.Height = effectiveHeight;
            client.InitialWidth = width;
            client.InitialHeight = height;
            client.XInset = xInset;
            client.YInset = yInset;
            client.Rotation = rotation;
            client.InitialOrientation = Convert.ToInt32(orientation);
            // This translates the effective orientation into the wrapper's codes 1 to 4.
            // LandscapeLeft and any unlisted value both land in the default case.
            switch (effectiveOrientation) {
                case _RFServerDeviceOrientation.RFServerDeviceOrientationPortraitTop: {
                        client.Orientation = WrapperOrientationPortraitTop;
                        break;
                    }
                case _RFServerDeviceOrientation.RFServerDeviceOrientationPortraitBottom: {
                        client.Orientation = WrapperOrientationPortraitBottom;
                        break;
                    }
                case _RFServerDeviceOrientation.RFServerDeviceOrientationLandscapeRight: {
                        client.Orientation = WrapperOrientationLandscapeRight;
                        break;
                    }
                default: {
                        client.Orientation = WrapperOrientationLandscapeLeft;
                        break;
                    }
            }
            // The blank screen is turned off before the renderer is created or re-oriented. The
            // classic manager receives an explicit false, while the Win78 call takes only the
            // client index.
            if (wrapper.useClassicRenderer) {
                RFD3DRenderManagerSetMirroringShowBlankScreen(wrapper.classicRenderManager, clientIndex, false);
            }
            else {
                RFD3DWin78RenderManagerSetMirroringShowBlankScreen(wrapper.renderManager, clientIndex);
            }
            // Without a forced orientation, the raw rotation goes to a newly created renderer. For
            // a client whose DeviceType is the local camera enum value, a rotation of 0 is passed
            // as -1, while any nonzero rotation such as 90 is passed unchanged.
            if (client.ForcedOrientation == NoForcedOrientation) {
                rendererRotation = rotation;
                if (client.DeviceType == RFServerWrapper.RFWinClientDeviceType.RFWinClientDeviceLocalCamera) {
                    rendererRotation = (rotation != 0 ? rendererRotation : -1);
                }
                if (wrapper.useClassicRenderer) {
                    // The classic manager returns a renderer whose window handle is kept on the
                    // client as MirroringHwnd. The Win78 path stores no handle and takes the
                    // dimensions as unsigned values.
                    mirroringHwnd = RFD3D9RendererGetHwnd(RFD3DRenderManagerCreateMirroringRenderer(wrapper.classicRenderManager, width, height, xInset, yInset, rendererRotation, clientIndex));
                    client.MirroringHwnd = mirroringHwnd;
                }
                else {
                    RFD3DWin78RenderManagerCreateMirroringRenderer(wrapper.renderManager, clientIndex, (uint)width, (uint)height, (uint)xInset, (uint)yInset, (uint)rendererRotation);
                }
            }
            else {
                Zaltefen.Logger.D("Applying forced orientation to existing renderer");
                // With a forced orientation, the stored forced value is cast to the wrapper enum
                // and applied through the wrapper, tagged as a mirroring stream. No renderer is
                // created here.
                wrapper.SetClientForcedOrientation(client, (RFServerWrapper.RFServerWrapperDeviceOrientation)client.ForcedOrientation, RFServerWrapper.RFServerWrapperCurrentlyStreaming.RFServerWrapperCurrentlyStreamingMirroring);
            }
            // Only the classic manager keeps a previous pixel buffer per client. That buffer is
            // cleared after the renderer step.
            if (wrapper.useClassicRenderer) {
                RFD3DRenderManagerClearPreviousPixelBuffer(wrapper.classicRenderManager, clientIndex);
            }
            // The listener is notified before IsMirroringSetup is set, so during this call the
            // flag still holds its earlier value, which is false on a client's first mirroring
            // frame.
            nativeCallback.RFServerWrapperMirroringDidSetClientFrame(client);
            client.IsMirroringSetup = true;
            streamingClient = wrapper.GetClientWithIndex(clientIndex);
            if ((streamingClient != null) && streamingClient.CurrentlyStreaming != StreamingMirroring) {
                streamingClient.CurrentlyStreaming = StreamingMirroring;
                wrapper.GetNativeCallback().RFServerWrapperClientDidChangeStreamingState(clientIndex, StreamingMirroring);
            }
        }
    }

    /// <summary>
    /// Called for each decoded mirroring frame. The first frame for a known client sets
    /// MirroringHasPixelBuffer and notifies once; later frames skip the notification. The buffer is
    /// passed to the active renderer even when no client matches the index. The two managers take
    /// the buffer and the index in opposite argument order.
    /// </summary>
    internal static unsafe void OnMirroringPixelBuffer(_RFServer* server, _SQPixelBuffer* pixelBuffer, int clientIndex, void* context) {
        RFServerWrapper.RFServerWrapper wrapper;
        RFServerWrapper.RFWinClientConnection client;
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        wrapper = (RFServerWrapper.RFServerWrapper)handle.Target;
        if (wrapper.enableDecodedFrameLogging) {
            Zaltefen.Logger.V("Has decoded mirroring frame");
        }
        client = wrapper.GetClientWithIndex(clientIndex);
        if (client != null && !client.MirroringHasPixelBuffer) {
            client.MirroringHasPixelBuffer = true;
            wrapper.GetNativeCallback().RFServerWrapperHasMirroringPixelBuffer(clientIndex, true);
        }
        if (wrapper.useClassicRenderer) {
            RFD3DRenderManagerSetMirroringPixelBuffer(wrapper.classicRenderManager, pixelBuffer, clientIndex);
        }
        else {
            RFD3DWin78RenderManagerSetMirroringPixelBuffer(wrapper.renderManager, clientIndex, pixelBuffer);
        }
    }

    /// <summary>
    /// The native recorder states are cast directly to the wrapper enum, so both enums must share
    /// numeric values.
    /// </summary>
    internal static unsafe void OnRecorderChangedState(_RFServer* server, _RFRecorderState previousState, _RFRecorderState nextState, void* context) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        ((RFServerWrapper.RFServerWrapper)handle.Target).GetNativeCallback().RFServerWrapperRecorderChangedState((RFServerWrapper.RFServerWrapperRecorderState)previousState, (RFServerWrapper.RFServerWrapperRecorderState)nextState);
    }

    /// <summary>
    /// The path and extension are copied from null-terminated native strings into managed strings
    /// before the listener runs, so the listener never holds the native pointers.
    /// </summary>
    internal static unsafe void OnRecorderFileReady(_RFServer* self, sbyte* path, sbyte* extension, void* context) {
        Zaltefen.Logger.V("Recorder file ready to save");
        string extensionString;
        string pathString;
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        RFServerWrapper.IRFServerWrapperCallback nativeCallback = ((RFServerWrapper.RFServerWrapper)handle.Target).GetNativeCallback();
        pathString = new string(path);
        extensionString = new string(extension);
        nativeCallback.RFServerWrapperRecorderHasFile(pathString, extensionString);
    }

    /// <summary>
    /// The written and total byte counts are passed on raw; no ratio is computed here.
    /// </summary>
    internal static unsafe void OnRecorderProgress(_RFServer* server, ulong written, ulong total, void* context) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        ((RFServerWrapper.RFServerWrapper)handle.Target).GetNativeCallback().RFServerWrapperRecorderProgress(written, total);
    }

    /// <summary>
    /// The remote's name is copied into a managed string before the listener receives it together
    /// with the remote id.
    /// </summary>
    internal static unsafe void OnRemoteAuthorization(_RFServer* server, _SQString* remoteName, int remoteId, void* context) {
        Debug.WriteLine("RFServerRemoteAuthorization");
        string remoteNameString;
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        RFServerWrapper.IRFServerWrapperCallback nativeCallback = ((RFServerWrapper.RFServerWrapper)handle.Target).GetNativeCallback();
        remoteNameString = new string(SQStringCString(remoteName));
        nativeCallback.RFServerWrapperRemoteAuthorization(remoteNameString, remoteId);
    }

    /// <summary>
    /// Reads every remotely controlled property of a known client from wrapper.server, not from the
    /// server argument. Each value is compared with the client's cached copy, and the cache is
    /// updated and the matching notification sent only on change. An unknown client index is
    /// ignored.
    /// </summary>
    internal static unsafe void OnRemoteDeviceUpdate(_RFServer* server, int clientIndex, void* context) {
        RFServerWrapper.RFWinClientConnection client;
        RFServerWrapper.RFServerWrapper wrapper;
        RFServerWrapper.IRFServerWrapperCallback nativeCallback;
        Debug.WriteLine("RFServerRemoteDeviceUpdate");
        string deviceFrameString;
        string deviceNameString;
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        wrapper = (RFServerWrapper.RFServerWrapper)handle.Target;
        nativeCallback = wrapper.GetNativeCallback();
        client = wrapper.GetClientWithIndex(clientIndex);
        if (client != null) {
            bool isVisible = RFServerIsClientVisibile(wrapper.server, clientIndex) == 1;
            bool isEmphasized = RFServerIsClientEmphasized(wrapper.server, clientIndex) == 1;
            _SQString* clientDeviceFrame = RFServerGetClientDeviceFrame(wrapper.server, clientIndex);
            int clientScaleMode = RFServerGetClientScaleMode(wrapper.server, clientIndex);
            int forcedOrientation = RFServerGetClientForcedOrientation(wrapper.server, clientIndex);
            _RFDeviceStartupVisibility deviceStartupVisibility = RFServerGetClientStartupVisibility(wrapper.server, clientIndex);
            _SQString* deviceName = RFServerGetDeviceName(wrapper.server, clientIndex);
            deviceNameString = null;
            // A missing device frame is represented by the text "null", which the frame check
            // below refuses to apply.
            if (clientDeviceFrame != null) {
                deviceFrameString = new string(SQStringCString(clientDeviceFrame));
            }
            else {
                deviceFrameString = "null";
            }
            if (deviceName != null) {
                char* nameBuffer = (char*)malloc((uint)(NameBufferLength * sizeof(char)));
                nameBuffer[0] = '\0';
                SQStringToWChar(deviceName, nameBuffer, NameBufferLength);
                nameBuffer[NameBufferLength - 1] = '\0';
                deviceNameString = new string(nameBuffer);
                free(nameBuffer);
            }
            // The name is replaced only when the client already has a name and the new one is
            // non-null and different. A client whose Name is null never gets a name from this
            // path.
            if (deviceNameString != null && client.Name != null && !client.Name.Equals(deviceNameString)) {
                client.Name = deviceNameString;
                nativeCallback.RFServerWrapperRemoteUpdateClientName(client);
            }
            if (client.IsVisible != isVisible) {
                client.IsVisible = isVisible;
                nativeCallback.RFServerWrapperRemoteUpdateVisibility(client);
            }
            if (client.IsEmphasized != isEmphasized) {
                client.IsEmphasized = isEmphasized;
                nativeCallback.RFServerWrapperRemoteUpdateEmphasize(client);
            }
            if (client.ScaleMode != clientScaleMode) {
                client.ScaleMode = clientScaleMode;
                nativeCallback.RFServerWrapperRemoteUpdateScale(client);
            }
            if (client.ForcedOrientation != forcedOrientation) {
                client.ForcedOrientation = forcedOrientation;
                nativeCallback.RFServerWrapperRemoteUpdateOrientation(client);
            }
            // Startup visibility notifies on a change and also whenever the stored value is 0. For
            // example, stored 0 with a new 0 still notifies, so a zero value is announced on every
            // update.
            if (client.ClientDeviceStartupVisibility != (int)deviceStartupVisibility || client.ClientDeviceStartupVisibility == 0) {
                client.ClientDeviceStartupVisibility = (int)deviceStartupVisibility;
                nativeCallback.RFServerWrapperRemoteUpdateStartupVisibility(client);
            }
            // A real frame string that differs from the cached one is stored and written back to
            // the server with RFServerSetClientDeviceFrame before the listener hears of it. A null
            // cached string counts as different.
            if (!deviceFrameString.Equals(client.DeviceFrameString) && deviceFrameString != "null") {
                client.DeviceFrameString = deviceFrameString;
                RFServerSetClientDeviceFrame(wrapper.server, clientIndex, clientDeviceFrame);
                nativeCallback.RFServerWrapperRemoteUpdateFrame(client);
            }
            // Unlike the other properties, the recording wish is rewritten and announced on every
            // update, whether or not it changed.
            byte wantsToBeRecording = (RFServerGetClientWantsToBeRecording(wrapper.server, clientIndex) == 0 ? (byte)0 : (byte)1);
            client.WantsToBeRecording = wantsToBeRecording != 0;
            nativeCallback.RFServerWrapperRemoteUpdateRecording(client);
        }
    }

    internal static unsafe void OnRemoteDidConnect(_RFServer* server, _SQString* remoteName, int remoteId, void* context) {
        Debug.WriteLine("RFServerRemoteDidConnect");
        string remoteNameString;
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        RFServerWrapper.IRFServerWrapperCallback nativeCallback = ((RFServerWrapper.RFServerWrapper)handle.Target).GetNativeCallback();
        remoteNameString = new string(SQStringCString(remoteName));
        nativeCallback.RFServerWrapperRemoteDidConnect(remoteNameString, remoteId);
    }

    internal static unsafe void OnRemoteDidDisconnect(_RFServer* server, int remoteId, void* context) {
        Debug.WriteLine("RFServerRemoteDidDisconnect");
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        ((RFServerWrapper.RFServerWrapper)handle.Target).GetNativeCallback().RFServerWrapperRemoteDidDisconnect(remoteId);
    }

    /// <summary>
    /// The layout update passes the same context pointer on to SyncFullscreenAndQuickConnectState,
    /// which works out the fullscreen and quick-connect state from it.
    /// </summary>
    internal static unsafe void OnRemoteLayoutUpdate(_RFServer* server, void* context) {
        Debug.WriteLine("RFServerRemoteLayoutUpdate");
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        ((RFServerWrapper.RFServerWrapper)handle.Target).GetNativeCallback();
        SyncFullscreenAndQuickConnectState(context);
    }

    /// <summary>
    /// Note the argument order: the listener receives the client index first and the state second.
    /// </summary>
    internal static unsafe void OnVideoDidChangeState(_RFServer* server, int state, int clientIndex, void* context) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        ((RFServerWrapper.RFServerWrapper)handle.Target).GetNativeCallback().RFServerWrapperVideoDidChangeState(clientIndex, state);
    }

    /// <summary>
    /// Runs when a client's video stream ends. VideoDidStop is sent only when the server reports no
    /// mirroring connection for the client. After the classic video renderer is destroyed and
    /// IsVideoSetup is cleared, the streaming state falls back to mirroring if that is set up,
    /// otherwise to audio.
    /// </summary>
    internal static unsafe void OnVideoDidDisableClient(_RFServer* server, int clientIndex, void* context) {
        Debug.WriteLine("RFServerVideoDidDisableClient");
        RFServerWrapper.RFServerWrapper wrapper;
        RFServerWrapper.RFWinClientConnection client;
        RFServerWrapper.RFWinClientConnection audioClient;
        RFServerWrapper.RFWinClientConnection mirroringClient;
        RFServerWrapper.IRFServerWrapperCallback nativeCallback;
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        wrapper = (RFServerWrapper.RFServerWrapper)handle.Target;
        nativeCallback = wrapper.GetNativeCallback();
        if (!RFServerDoesClientHaveMirroringConnection(wrapper.server, clientIndex)) {
            nativeCallback.RFServerWrapperVideoDidStop(clientIndex);
        }
        if (wrapper.useClassicRenderer) {
            RFD3DRenderManagerDestroyVideoRenderer(wrapper.classicRenderManager, clientIndex);
        }
        client = wrapper.GetClientWithIndex(clientIndex);
        if (client == null) {
            client = new RFServerWrapper.RFWinClientConnection(server, clientIndex);
            wrapper.clients.Add(client);
        }
        client.IsVideoSetup = false;
        if (client.IsMirroringSetup) {
            mirroringClient = wrapper.GetClientWithIndex(clientIndex);
            if ((mirroringClient != null) && mirroringClient.CurrentlyStreaming != StreamingMirroring) {
                mirroringClient.CurrentlyStreaming = StreamingMirroring;
                wrapper.GetNativeCallback().RFServerWrapperClientDidChangeStreamingState(clientIndex, StreamingMirroring);
            }
        }
        else if (client.IsAudioSetup) {
            audioClient = wrapper.GetClientWithIndex(clientIndex);
            if ((audioClient != null) && audioClient.CurrentlyStreaming != StreamingAudio) {
                audioClient.CurrentlyStreaming = StreamingAudio;
                wrapper.GetNativeCallback().RFServerWrapperClientDidChangeStreamingState(clientIndex, StreamingAudio);
            }
        }
    }

    internal static unsafe void OnVideoDidSeek(_RFServer* server, double position, int clientIndex, void* context) {
        Debug.WriteLine("RFServerVideoDidSeek");
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        ((RFServerWrapper.RFServerWrapper)handle.Target).GetNativeCallback().RFServerWrapperVideoDidSeek(clientIndex, position);
    }

    /// <summary>
    /// Describes a video frame. Rotations of -90, 90 and 270 give PortraitBottom with width and
    /// height swapped, while every other rotation gives LandscapeLeft with the size kept. For
    /// example, 1280x720 at 90 is stored as 720x1280, and at 180 it stays 1280x720. The wrapper
    /// enum value is stored in Orientation as is.
    /// </summary>
    internal static unsafe void OnVideoDidSetClientFrame(_RFServer* server, int width, int height, int rotation, _SQString* name, int clientIndex, void* context) {
        Zaltefen.Logger.D(string.Concat(new object[] { "Video set frame - width: ", width, ", height: ", height, ", rotation: ", rotation }));
        RFServerWrapper.RFWinClientConnection client;
        RFServerWrapper.RFServerWrapper wrapper;
        RFServerWrapper.RFWinClientConnection streamingClient;
        char* nameBuffer;
        RFServerWrapper.RFServerWrapperDeviceOrientation deviceOrientation;
        int displayHeight;
        int displayWidth;
        HWND__* videoHwnd;
        ulong deviceType;
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        wrapper = (RFServerWrapper.RFServerWrapper)handle.Target;
        RFServerWrapper.IRFServerWrapperCallback nativeCallback = wrapper.GetNativeCallback();
        displayWidth = width;
        displayHeight = height;
        if (rotation == -90 || rotation == 90 || rotation == 270) {
            Debug.WriteLine("\tSetting orientation to portrait bottom");
            deviceOrientation = RFServerWrapper.RFServerWrapperDeviceOrientation.RFServerWrapperDeviceOrientationPortraitBottom;
            displayWidth = height;
            displayHeight = width;
        }
        else {
            Debug.WriteLine("\tSetting orientation to landscape left");
            deviceOrientation = RFServerWrapper.RFServerWrapperDeviceOrientation.RFServerWrapperDeviceOrientationLandscapeLeft;
        }
        client = wrapper.GetClientWithIndex(clientIndex);
        if (client == null) {
            client = new RFServerWrapper.RFWinClientConnection(server, clientIndex);
            wrapper.clients.Add(client);
        }
        else {
            // Unlike the mirroring path, an empty name is skipped as well as a null one. The
            // device type is overwritten here without recording OldDeviceType.
            if (name != null && SQStringGetLength(name) > 0) {
                nameBuffer = (char*)malloc((uint)(NameBufferLength * sizeof(char)));
                nameBuffer[0] = '\0';
                SQStringToWChar(name, nameBuffer, NameBufferLength);
                nameBuffer[NameBufferLength - 1] = '\0';
                client.Name = new string(nameBuffer);
                free(nameBuffer);
            }
            deviceType = RFServerGetDeviceType(server, clientIndex);
            client.DeviceType = (RFServerWrapper.RFWinClientDeviceType)deviceType;
        }
        client.InitialWidth = width;
        client.InitialHeight = height;
        client.Width = displayWidth;
        client.Height = displayHeight;
        client.Rotation = rotation;
        // Video sets InitialOrientation to 0 and leaves XInset and YInset alone. Renderer creation
        // uses the raw initial size and rotation, and the Win78 call passes zero insets.
        client.InitialOrientation = 0;
        client.Orientation = (int)deviceOrientation;
        if (client.ForcedOrientation == NoForcedOrientation) {
            if (wrapper.useClassicRenderer) {
                videoHwnd = RFD3D9RendererGetHwnd(RFD3DRenderManagerCreateVideoRenderer(wrapper.classicRenderManager, client.InitialWidth, client.InitialHeight, client.Rotation, client.Index));
                client.VideoHwnd = videoHwnd;
            }
            else {
                RFD3DWin78RenderManagerCreateVideoRenderer(wrapper.renderManager, client.Index, (uint)client.InitialWidth, (uint)client.InitialHeight, 0, 0, (uint)client.Rotation);
            }
        }
        else {
            Zaltefen.Logger.D("Applying forced orientation to existing renderer");
            wrapper.SetClientForcedOrientation(client, (RFServerWrapper.RFServerWrapperDeviceOrientation)client.ForcedOrientation, RFServerWrapper.RFServerWrapperCurrentlyStreaming.RFServerWrapperCurrentlyStreamingVideo);
        }
        // As with mirroring, the listener runs before IsVideoSetup becomes true. The streaming
        // state then switches to video if it is not video already.
        nativeCallback.RFServerWrapperVideoDidSetClientFrame(client);
        client.IsVideoSetup = true;
        streamingClient = wrapper.GetClientWithIndex(clientIndex);
        if ((streamingClient != null) && streamingClient.CurrentlyStreaming != StreamingVideo) {
            streamingClient.CurrentlyStreaming = StreamingVideo;
            wrapper.GetNativeCallback().RFServerWrapperClientDidChangeStreamingState(clientIndex, StreamingVideo);
        }
    }

    /// <summary>
    /// Called for each decoded video frame. A known client is flagged and announced on its first
    /// frame only, and every buffer is handed to the active renderer, with argument order again
    /// differing between the two managers.
    /// </summary>
    internal static unsafe void OnVideoPixelBuffer(_RFServer* server, _SQPixelBuffer* pixelBuffer, int clientIndex, void* context) {
        RFServerWrapper.RFServerWrapper wrapper;
        RFServerWrapper.RFWinClientConnection client;
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        wrapper = (RFServerWrapper.RFServerWrapper)handle.Target;
        if (wrapper.enableDecodedFrameLogging) {
            Zaltefen.Logger.V("Has decoded video frame");
        }
        client = wrapper.GetClientWithIndex(clientIndex);
        if (client != null && !client.VideoHasPixelBuffer) {
            client.VideoHasPixelBuffer = true;
            wrapper.GetNativeCallback().RFServerWrapperHasVideoPixelBuffer(clientIndex, true);
        }
        if (wrapper.useClassicRenderer) {
            RFD3DRenderManagerSetVideoPixelBuffer(wrapper.classicRenderManager, pixelBuffer, clientIndex);
        }
        else {
            RFD3DWin78RenderManagerSetVideoPixelBuffer(wrapper.renderManager, clientIndex, pixelBuffer);
        }
    }

    internal static unsafe void OnVideoHasJpegForClient(_RFServer* server, byte* data, ulong dataSize, int clientIndex, void* context) {
        Debug.WriteLine("RFServerVideoHasJPEGForClient");
    }

    internal static unsafe double GetVideoPlaybackDuration(_RFServer* server, int clientIndex, void* context) {
        Debug.WriteLine("RFServerVideoPlaybackDuration");
        return 0;
    }

    internal static unsafe void OnVideoPlaybackLoaded(_RFServer* server, double* duration, double* position, int clientIndex, void* context) {
        Debug.WriteLine("RFServerVideoPlaybackLoaded");
    }

    internal static unsafe double GetVideoPlaybackPosition(_RFServer* server, int clientIndex, void* context) {
        Debug.WriteLine("RFServerVideoPlaybackPosition");
        return 0;
    }

    internal static unsafe double GetVideoPlaybackRate(_RFServer* server, int clientIndex, void* context) {
        Debug.WriteLine("RFServerVideoPlaybackRate");
        return 0;
    }

    internal static unsafe void SetVideoPlaybackPosition(_RFServer* server, double position, int clientIndex, void* context) {
        Debug.WriteLine("RFServerVideoPlaybackSetPosition");
    }

    internal static unsafe void SetVideoPlaybackRate(_RFServer* server, double rate, int clientIndex, void* context) {
        Debug.WriteLine("RFServerVideoPlaybackSetRate");
    }

    internal static unsafe void SetVideoPlaybackVolume(_RFServer* server, double volume, int clientIndex, void* context) {
        Debug.WriteLine("RFServerVideoPlaybackSetVolume");
    }

    internal static unsafe double GetVideoPlaybackVolume(_RFServer* server, int clientIndex, void* context) {
        Debug.WriteLine("RFServerVideoPlaybackVolume");
        return 0;
    }

    internal static unsafe void OnVideoPlaybackWantsToPlay(_RFServer* server, _SQString* url, double initialPosition, int clientIndex, void* context) {
        Debug.WriteLine("RFServerVideoPlaybackWantsToPlay");
    }

    internal static unsafe void OnVideoPlaybackWantsToStop(_RFServer* server, int clientIndex, void* context) {
        Debug.WriteLine("RFServerVideoPlaybackWantsToStop");
    }

    /// <summary>
    /// All four progress values go to the listener unchanged, with the client index first.
    /// </summary>
    internal static unsafe void OnVideoProgress(_RFServer* server, double duration, double position, double audioLoaded, double videoLoaded, int clientIndex, void* context) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        ((RFServerWrapper.RFServerWrapper)handle.Target).GetNativeCallback().RFServerWrapperVideoProgress(clientIndex, duration, position, audioLoaded, videoLoaded);
    }

    internal static unsafe void OnServerWillStart(_RFServer* server, void* context) {
        Debug.WriteLine("RFServerWillStart");
    }

    internal static unsafe void OnServerWillStop(_RFServer* server, void* context) {
        Debug.WriteLine("RFServerWillStop");
    }

    /// <summary>
    /// The microphone capture's voice rating is passed to the listener as is; the capture pointer
    /// itself is not used.
    /// </summary>
    internal static unsafe void OnVoiceRating(_RFWindowsMicrophoneCapture* self, int voiceRating, void* context) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        ((RFServerWrapper.RFServerWrapper)handle.Target).GetNativeCallback().RFServerWrapperHasVoiceRating(voiceRating);
    }

    internal static unsafe void OnAudioInputDeviceUpdated(void* context) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        ((RFServerWrapper.RFServerWrapper)handle.Target).GetNativeCallback().RFServerWrapperAudioInputDeviceUpdated();
    }

    /// <summary>
    /// A lost camera device is checked for only when the wrapper has a camera capture. The listener
    /// is told about the device state change in both cases.
    /// </summary>
    internal static unsafe void OnSystemDeviceStateChanged(void* context) {
        RFServerWrapper.RFServerWrapper wrapper;
        _RFWindowsCameraCapture* cameraCapture;
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        wrapper = (RFServerWrapper.RFServerWrapper)handle.Target;
        RFServerWrapper.IRFServerWrapperCallback nativeCallback = wrapper.GetNativeCallback();
        cameraCapture = wrapper.cameraCaptureMethod;
        if (cameraCapture != null) {
            RFWindowsCameraCaptureCheckForLostDevice(cameraCapture);
        }
        nativeCallback.RFServerWrapperSystemDeviceStateChanged();
    }

    /// <summary>
    /// The one-byte boolean chooses which back buffer the listener should refresh: the video one
    /// when true and the mirroring one when false.
    /// </summary>
    internal static unsafe void OnBackBufferRefresh(_RFD3DRenderManager* renderManager, int clientIndex, [MarshalAs(UnmanagedType.U1)] bool isVideoBackBuffer, void* context) {
        Debug.WriteLine(string.Concat(new object[] { "RFD3DRenderManagerRefreshBackBuffer ", clientIndex, " ", isVideoBackBuffer }));
        RFServerWrapper.IRFServerWrapperCallback nativeCallback;
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        nativeCallback = ((RFServerWrapper.RFServerWrapper)handle.Target).GetNativeCallback();
        if (isVideoBackBuffer) {
            nativeCallback.RFServerWrapperRefreshVideoBackBuffer(clientIndex);
        }
        else {
            nativeCallback.RFServerWrapperRefreshMirroringBackBuffer(clientIndex);
        }
    }

    internal static unsafe void OnRendererHasRendered(_RFD3DRenderManager* renderManager, int clientIndex, void* context) {
        Debug.WriteLine(string.Concat(new object[] { "RFD3DRenderManagerRendererHasRendered ", clientIndex }));
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(context));
        ((RFServerWrapper.RFServerWrapper)handle.Target).GetNativeCallback().RFServerWrapperRendererHasRendered(clientIndex);
    }

    /// <summary>
    /// IsEqualGUID returns nonzero for equal GUIDs, which becomes true. The result is marshalled as
    /// a single byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreGuidsEqual(_GUID* guidOne, _GUID* guidOther) {
        return IsEqualGUID(guidOne, guidOther) != 0;
    }

    internal static unsafe int OnDefaultDeviceChanged(RFWinAudioInputNotificationClient* self, EDataFlow flow, ERole role, char* pwstrDeviceId) {
        return 0;
    }

    internal static unsafe int OnPropertyValueChanged(RFWinAudioInputNotificationClient* self, char* pwstrDeviceId, _tagpropertykey key) {
        return 0;
    }

    internal static unsafe IMMNotificationClient* ToMMNotificationClient(IMMNotificationClient* client) {
        return client;
    }

    /// <summary>
    /// The object's destructor always runs. Its memory is released only when bit 0 of flags is set:
    /// flags 1 destroys and deletes, while flags 0 only destroys. The pointer is returned in both
    /// cases.
    /// </summary>
    internal static unsafe void* ReleaseAudioNotificationClient(RFWinAudioInputNotificationClient* client, uint flags) {
        RFWinAudioInputNotificationClient_dtor(client);
        if ((flags & 1) != 0) {
            @delete(client);
        }
        return client;
    }

    internal static unsafe IUnknown* ToIUnknown(IUnknown* unknown) {
        return unknown;
    }

    /// <summary>
    /// The global audio controller is created lazily. Once _globalAudioDeviceController is set,
    /// further calls do nothing.
    /// </summary>
    internal static unsafe void RFWinAudioInputPopulateTheDevices() {
        if (_globalAudioDeviceController == null) {
            RFWinAudioInputControllerCreate();
        }
    }

    /// <summary>
    /// Returns the upper 32 bits. For example, an input of 5 * 2^32 + 3 gives 5, and LO32 of the
    /// same input gives 3.
    /// </summary>
    internal static uint HI32(ulong unPacked) {
        return (uint)(unPacked >> 32);
    }

    internal static uint LO32(ulong unPacked) {
        return (uint)unPacked;
    }

    /// <summary>
    /// Splits one 64-bit value into its high and low halves in a single call. Both pointers must
    /// point to writable uint storage.
    /// </summary>
    internal static unsafe void Unpack2UINT32AsUINT64(ulong unPacked, uint* punHigh, uint* punLow) {
        *punHigh = (uint)(unPacked >> 32);
        *punLow = (uint)unPacked;
    }

    internal static unsafe int OnSourceReaderEvent(RFCameraCaptureSourceReader* reader, uint streamIndex, IMFMediaEvent* mediaEvent) {
        return 0;
    }

    internal static unsafe int OnSourceReaderFlush(RFCameraCaptureSourceReader* reader, uint streamIndex) {
        return 0;
    }

    internal static unsafe IMFSourceReaderCallback* ToSourceReaderCallback(IMFSourceReaderCallback* callback) {
        return callback;
    }

    /// <summary>
    /// Reads the first 8 bytes of the capture object as a pointer. This relies on the local
    /// connection being the object's first field, stored as a 64-bit address.
    /// </summary>
    internal static unsafe _RFLocalCameraConnection* RFWindowsCameraCaptureGetLocalConnection(_RFWindowsCameraCapture* self) {
        return (_RFLocalCameraConnection*)(ulong)(*(long*)self);
    }

    /// <summary>
    /// The context must be the camera capture object registered with the connection. A connect
    /// starts that capture and a disconnect stops it.
    /// </summary>
    internal static unsafe void StartCameraCaptureOnConnect(_RFLocalCameraConnection* self, void* context) {
        RFWindowsCameraCaptureStart((_RFWindowsCameraCapture*)context);
    }

    internal static unsafe void StopCameraCaptureOnDisconnect(_RFLocalCameraConnection* self, void* context) {
        RFWindowsCameraCaptureStop((_RFWindowsCameraCapture*)context);
    }

    /// <summary>
    /// Frees every non-null plane and resets its pointer to zero when any of width, height, plane
    /// count or type differs from the buffer's current values. For example, a 640x480 buffer reset
    /// to 1280x720 loses its planes, while an identical format keeps them. Planes must come from
    /// malloc because free releases them.
    /// </summary>
    internal static unsafe void ResetPixelBufferFormat(_SQPixelBuffer* pixelBuffer, SQPixelBufferType pbType, uint width, uint height, uint numPlanes) {
        if (width != SQPixelBufferGetWidth(pixelBuffer) || height != SQPixelBufferGetHeight(pixelBuffer) || numPlanes != SQPixelBufferGetNumberOfPlanes(pixelBuffer) || pbType != SQPixelBufferGetType(pixelBuffer)) {
            // The loop uses the buffer's current plane count, not the new numPlanes, so every
            // existing plane is visited before the count changes.
            for (int i = 0; (ulong)i < SQPixelBufferGetNumberOfPlanes(pixelBuffer); i++) {
                byte* dataPtr = SQPixelBufferGetPlane(pixelBuffer, (uint)i);
                if (dataPtr != null) {
                    free(dataPtr);
                    SQPixelBufferSetPlane(pixelBuffer, 0L, (uint)i);
                }
            }
        }
        // The new format is always written, even when nothing changed, and the preserve-planes
        // flag is cleared each time.
        SQPixelBufferSetType(pixelBuffer, pbType);
        SQPixelBufferSetPreservePlanes(pixelBuffer, false);
        SQPixelBufferSetNumberOfPlanes(pixelBuffer, numPlanes);
        SQPixelBufferSetWidth(pixelBuffer, width);
        SQPixelBufferSetHeight(pixelBuffer, height);
    }
}
