/*
 * Bridges a native server library and its managed wrappers. It holds helpers that map pixel-buffer
 * and DXGI formats, convert strings both ways, build renderer wrappers and compute viewport
 * coordinates, plus static callbacks the native side invokes. Each callback receives a context
 * pointer that is a GCHandle, turns it back into the managed RFServerWrapper or
 * SQLicenseValidation, and forwards the event to that object's native-callback interface. The
 * client callbacks share the wrapper's clients list, adding an RFWinClientConnection the first
 * time an index is seen, so later events for that index find the same object.
 */
using System;
using System.Runtime.InteropServices;
using Zaltefen;
using RFServerWrapper;

internal partial class Module1 {

    /// <summary>
    /// Counts the memory planes for a buffer type. Packed formats such as YUY2 or BGRA use one
    /// plane, NV12/NV21 use a luma plane plus an interleaved chroma plane (2), and Y420/YV12 keep
    /// Y, U and V apart (3). Any type without a case keeps the initial value of 1.
    /// </summary>
    internal static int SQPixelBufferNumberOfPlanesForType(SQPixelBufferType type) {
        int planes = 1;
        switch (type) {
            case SQPixelBufferType.kSQPixelBufferType_YUY2:
            case SQPixelBufferType.kSQPixelBufferType_32ARGB:
            case SQPixelBufferType.kSQPixelBufferType_BGRA:
            case SQPixelBufferType.kSQPixelBufferType_RGBA:
            case SQPixelBufferType.kSQPixelBufferType_RGBX:
                planes = 1;
                break;
            case SQPixelBufferType.kSQPixelBufferType_NV12:
            case SQPixelBufferType.kSQPixelBufferType_NV21:
                planes = 2;
                break;
            case SQPixelBufferType.kSQPixelBufferType_Y420:
            case SQPixelBufferType.kSQPixelBufferType_YV12:
                planes = 3;
                break;
        }
        return planes;
    }

    /// <summary>
    /// Maps a buffer type to the matching AVPixelFormat. Any type without a case, YV12 among them,
    /// falls through to AV_PIX_FMT_NONE, so callers can test for NONE to spot an unsupported type.
    /// </summary>
    internal static AVPixelFormat PixelFormatForBufferType(SQPixelBufferType type) {
        AVPixelFormat format = AVPixelFormat.AV_PIX_FMT_NONE;
        switch (type) {
            case SQPixelBufferType.kSQPixelBufferType_YUY2:
                format = AVPixelFormat.AV_PIX_FMT_YUYV422;
                break;
            case SQPixelBufferType.kSQPixelBufferType_32ARGB:
                format = AVPixelFormat.AV_PIX_FMT_ARGB;
                break;
            case SQPixelBufferType.kSQPixelBufferType_BGRA:
                format = AVPixelFormat.AV_PIX_FMT_BGRA;
                break;
            case SQPixelBufferType.kSQPixelBufferType_RGBA:
                format = AVPixelFormat.AV_PIX_FMT_RGBA;
                break;
            case SQPixelBufferType.kSQPixelBufferType_RGBX:
                format = AVPixelFormat.AV_PIX_FMT_RGB0;
                break;
            case SQPixelBufferType.kSQPixelBufferType_NV12:
                format = AVPixelFormat.AV_PIX_FMT_NV12;
                break;
            case SQPixelBufferType.kSQPixelBufferType_NV21:
                format = AVPixelFormat.AV_PIX_FMT_NV21;
                break;
            case SQPixelBufferType.kSQPixelBufferType_Y420:
                format = AVPixelFormat.AV_PIX_FMT_YUV420P;
                break;
        }
        return format;
    }

    /// <summary>
    /// Builds a transform that keeps the input's own width and height with zero offsets, by reading
    /// the size from the buffer and delegating to the pool variant.
    /// </summary>
    internal static unsafe _SQPixelBufferTransform* SQPixelBufferPixelTransformCreate(_SQPixelBuffer* inputBuffer, SQPixelBufferType outputType) {
        int height = (int)SQPixelBufferGetHeight(inputBuffer);
        int width = (int)SQPixelBufferGetWidth(inputBuffer);
        return SQPixelBufferPixelTransformCreateExPool(inputBuffer, outputType, width, height, 0, 0, 0);
    }

    /// <summary>
    /// Same as the pool variant with the final argument fixed at 0; the caller picks the output
    /// size and the offset into it.
    /// </summary>
    internal static unsafe _SQPixelBufferTransform* SQPixelBufferPixelTransformCreateEx(_SQPixelBuffer* inputBuffer, SQPixelBufferType outputType, int outWidth, int outHeight, int outXOffset, int outYOffset) {
        return SQPixelBufferPixelTransformCreateExPool(inputBuffer, outputType, outWidth, outHeight, outXOffset, outYOffset, 0);
    }

    /// <summary>
    /// Creates the shared event lazily on first request and returns that one handle on every later
    /// call. With the Win32 CreateEventW arguments used here it is a manual-reset event that starts
    /// non-signaled.
    /// </summary>
    internal static unsafe void* SQMDNSServerGetEventHandle() {
        if (mDNSServerStartedEvent == null) {
            mDNSServerStartedEvent = CreateEventW(null, 1, 0, null);
        }
        return mDNSServerStartedEvent;
    }

    /// <summary>
    /// Returns null, not an empty string, when the pointer is null or the length is 0.
    /// </summary>
    internal static unsafe string ConvertSqStringToManaged(_SQString* sqString) {
        string result = null;
        if (sqString != null && SQStringGetLength(sqString) > 0u) {
            // Allocates 4 bytes per source character, room for two UTF-16 chars each; a length of
            // 10 gives a 40-byte buffer. The size is also passed to SQStringToWChar as its
            // capacity.
            uint bufferSize = (uint)(SQStringGetLength(sqString) * 4ul);
            char* buffer = (char*)malloc(bufferSize);
            SQStringToWChar(sqString, buffer, (int)bufferSize);
            // The managed string copies the characters, so the unmanaged buffer can be freed on
            // the next line.
            result = new string(buffer);
            free(buffer);
        }
        return result;
    }

    /// <summary>
    /// The returned pointer is HGlobal memory from Marshal.StringToHGlobalAnsi; the caller owns it
    /// and must release it with Marshal.FreeHGlobal.
    /// </summary>
    internal static unsafe sbyte* AllocateAnsiString(string value) {
        IntPtr ansi = Marshal.StringToHGlobalAnsi(value);
        return (sbyte*)ansi.ToPointer();
    }

    /// <summary>
    /// Converts through a temporary ANSI copy, which is released right after SQStringWithCString
    /// returns.
    /// </summary>
    internal static unsafe _SQString* CreateSqStringFromManaged(string value) {
        IntPtr ansi = Marshal.StringToHGlobalAnsi(value);
        _SQString* result = SQStringWithCString((sbyte*)ansi.ToPointer(), 0u);
        Marshal.FreeHGlobal(ansi);
        return result;
    }

    /// <summary>
    /// Each license callback recovers the SQLicenseValidation from the GCHandle in the context, so
    /// that handle must stay allocated for as long as native code can call back.
    /// </summary>
    internal static unsafe void OnLicensePhoneHomeSucceeded(void* callbackContext) {
        IntPtr ip = new IntPtr(callbackContext);
        GCHandle gch = GCHandle.FromIntPtr(ip);
        SQLicenseValidation licenseValidation = (SQLicenseValidation)gch.Target;
        licenseValidation.GetNativeCallback().SQLicensePhoneHomeDidSucceedCallback();
    }

    internal static unsafe void OnLicensePhoneHomeFailed(int errorCode, void* callbackContext) {
        IntPtr ip = new IntPtr(callbackContext);
        GCHandle gch = GCHandle.FromIntPtr(ip);
        SQLicenseValidation licenseValidation = (SQLicenseValidation)gch.Target;
        licenseValidation.GetNativeCallback().SQLicensePhoneHomeDidFailCallback();
    }

    /// <summary>
    /// The key comes from the native SQString as a C string, and the integer flag becomes a bool:
    /// any nonzero value means blacklisted.
    /// </summary>
    internal static unsafe void OnLicenseValidated(_SQString* key, int isBlackListed, void* callbackContext) {
        IntPtr ip = new IntPtr(callbackContext);
        GCHandle gch = GCHandle.FromIntPtr(ip);
        ISQLicenseValidationCallback licenseCallback = ((SQLicenseValidation)gch.Target).GetNativeCallback();
        string keyString = new string(SQStringCString(key));
        bool blackListed = isBlackListed != 0;
        licenseCallback.SQLicenseValidateDidSucceedCallback(keyString, blackListed);
    }

    internal static unsafe void OnLicenseValidationFailed(void* callbackContext) {
        IntPtr ip = new IntPtr(callbackContext);
        GCHandle gch = GCHandle.FromIntPtr(ip);
        SQLicenseValidation licenseValidation = (SQLicenseValidation)gch.Target;
        licenseValidation.GetNativeCallback().SQLicenseValidateDidFailCallback();
    }

    internal static unsafe int GetLogoRendererStatus(DirectX11LogoRenderer* renderer) {
        return 0;
    }

    /// <summary>
    /// Turns a pixel rectangle into normalized device coordinates, where x runs from -1 on the left
    /// to 1 on the right and y from 1 at the top to -1 at the bottom. For x=480, width=960,
    /// totalWidth=1920 this gives x1=480/1920*2-1=-0.5 and x2=1440/1920*2-1=0.5; y=0 gives y1=1.
    /// </summary>
    internal static unsafe void ComputeNormalizedRect(DirectX11Renderer* renderer, float x, float y, float width, float height, float totalWidth, float totalHeight, float* x1, float* y1, float* x2, float* y2) {
        *x1 = (float)((double)x / totalWidth * 2.0 - 1.0);
        *y1 = (float)((double)y / totalHeight * -2.0 + 1.0);
        *x2 = (float)(((double)x + width) / totalWidth * 2.0 - 1.0);
        *y2 = (float)(((double)y + height) / totalHeight * -2.0 + 1.0);
    }

    /// <summary>
    /// DXGI names list components in memory order while the D3D9 names here list them from the high
    /// bit down, so R8G8B8A8 pairs with A8B8G8R8 and B8G8R8A8 with A8R8G8B8. The sRGB variants
    /// share the UNORM mapping, and any other format returns D3DFMT_UNKNOWN.
    /// </summary>
    internal static unsafe _D3DFORMAT MapDxgiFormatToD3d(DirectX11RendererWrapper* wrapper, DXGI_FORMAT format) {
        switch (format) {
            case DXGI_FORMAT.DXGI_FORMAT_R8G8B8A8_UNORM:
            case DXGI_FORMAT.DXGI_FORMAT_R8G8B8A8_UNORM_SRGB:
                return _D3DFORMAT.D3DFMT_A8B8G8R8;
            case DXGI_FORMAT.DXGI_FORMAT_B8G8R8A8_UNORM:
            case DXGI_FORMAT.DXGI_FORMAT_B8G8R8A8_UNORM_SRGB:
                return _D3DFORMAT.D3DFMT_A8R8G8B8;
            case DXGI_FORMAT.DXGI_FORMAT_B8G8R8X8_UNORM:
                return _D3DFORMAT.D3DFMT_X8R8G8B8;
        }
        return _D3DFORMAT.D3DFMT_UNKNOWN;
    }

    /// <summary>
    /// Allocates 160 bytes and constructs the wrapper there. If the constructor throws, the memory
    /// is deleted before the exception is rethrown. A failed allocation stores null through the out
    /// pointer, and the method still returns 0.
    /// </summary>
    internal static unsafe int CreateRendererWrapper(DirectX11RendererWrapper** wrapper) {
        DirectX11RendererWrapper* memory = (DirectX11RendererWrapper*)@new(160ul);
        DirectX11RendererWrapper* created = null;
        if (memory != null) {
            try {
                created = DirectX11RendererWrapper_ctor(memory);
            } catch {
                delete(memory);
                throw;
            }
        }
        *wrapper = created;
        return 0;
    }

    internal static unsafe void DisposeRendererWrapper(DirectX11RendererWrapper* wrapper) {
        DirectX11RendererWrapper_dtor(wrapper);
    }

    #region Callback setup

    /// <summary>
    /// Copies the server's fullscreen and quick-connect flags to the callback. Exactly one call
    /// from each enable/disable and show/hide pair is made every time, so the UI is driven to the
    /// server's state even when nothing changed.
    /// </summary>
    internal static unsafe void SyncFullscreenAndQuickConnectState(void* context) {
        GCHandle gch = GCHandle.FromIntPtr(new IntPtr(context));
        RFServerWrapper.RFServerWrapper serverWrapper = (RFServerWrapper.RFServerWrapper)gch.Target;
        IRFServerWrapperCallback serverCallback = serverWrapper.GetNativeCallback();
        bool fullscreen = RFServerGetFullScreen(serverWrapper.server);
        bool showQuickConnect = RFServerGetShowQuickConnectWindow(serverWrapper.server);
        if (fullscreen)
            serverCallback.RFServerWrapperEnableFullscreen();
        else
            serverCallback.RFServerWrapperDisableFullscreen();
        if (showQuickConnect)
            serverCallback.RFServerWrapperShowQuickConnect();
        else
            serverCallback.RFServerWrapperHideQuickConnect();
    }

    internal static unsafe void OnAudioDataReceived(_RFServer* server, byte* bytes, uint length, ulong time, int clientIndex, void* context) {
    }


    /// <summary>
    /// Looks the client up by index and registers a new connection if none exists, so audio setup
    /// can be the first event seen for a client.
    /// </summary>
    internal static unsafe void HandleAudioClientSetup(_RFServer* server, _AirplayAudioMode mode, int sampleRate, int numberOfChannels, int framesPerPacket, int minLatency, int clientIndex, void* context) {
        Logger.D("Audio client setup");
        GCHandle gch = GCHandle.FromIntPtr(new IntPtr(context));
        RFServerWrapper.RFServerWrapper serverWrapper = (RFServerWrapper.RFServerWrapper)gch.Target;
        RFWinClientConnection theClient = serverWrapper.GetClientWithIndex(clientIndex);
        if (theClient == null) {
            theClient = new RFWinClientConnection(server, clientIndex);
            serverWrapper.clients.Add(theClient);
        }
        theClient.IsAudioSetup = true;

        // When mirroring or video is already set up for this client, the streaming state is left
        // as it is and no state-change callback fires for audio.
        if (!theClient.IsMirroringSetup && !theClient.IsVideoSetup) {
            // This looks the client up again by the same index; after the get-or-create above it
            // returns the same object.
            RFWinClientConnection clientObject = serverWrapper.GetClientWithIndex(clientIndex);
            // The check against StreamingAudio keeps a repeated setup from firing a duplicate
            // streaming state change.
            if (clientObject != null && clientObject.CurrentlyStreaming != StreamingAudio) {
                clientObject.CurrentlyStreaming = StreamingAudio;
                serverWrapper.GetNativeCallback().RFServerWrapperClientDidChangeStreamingState(clientIndex, StreamingAudio);
            }
        }
    }

    /// <summary>
    /// Teardown also registers an unknown client before clearing IsAudioSetup. CurrentlyStreaming
    /// is not changed here.
    /// </summary>
    internal static unsafe void HandleAudioClientTeardown(_RFServer* server, int clientIndex, void* context) {
        System.Diagnostics.Debug.WriteLine("RFServerAudioTeardownClient");
        GCHandle gch = GCHandle.FromIntPtr(new IntPtr(context));
        RFServerWrapper.RFServerWrapper serverWrapper = (RFServerWrapper.RFServerWrapper)gch.Target;
        RFWinClientConnection theClient = serverWrapper.GetClientWithIndex(clientIndex);
        if (theClient == null) {
            theClient = new RFWinClientConnection(server, clientIndex);
            serverWrapper.clients.Add(theClient);
        }
        theClient.IsAudioSetup = false;
    }
    


    /// <summary>
    /// Each of the three SQStrings is turned into a managed string through its C-string form before
    /// the callback gets them.
    /// </summary>
    internal static unsafe void HandleAudioSongInfo(_RFServer* server, int clientIndex, _SQString* artist, _SQString* album, _SQString* trackName, void* context) {
        System.Diagnostics.Debug.WriteLine("RFServerAudioHasSongInfo");
        GCHandle gch = GCHandle.FromIntPtr(new IntPtr(context));
        RFServerWrapper.RFServerWrapper serverWrapper = (RFServerWrapper.RFServerWrapper)gch.Target;
        IRFServerWrapperCallback serverCallback = serverWrapper.GetNativeCallback();
        // Fire the server callback
        serverCallback.RFServerWrapperAudioHasSongInfo(clientIndex, new string(SQStringCString(artist)), new string(SQStringCString(album)), new string(SQStringCString(trackName)));
    }
    
    /// <summary>
    /// The get-or-create lookup keeps a repeated connect for the same index from adding a second
    /// entry; the callback gets the stored connection object.
    /// </summary>
    internal static unsafe void HandleClientConnected(_RFServer* server, int clientIndex, void* context) {
        System.Diagnostics.Debug.WriteLine("RFServerClientDidConnect");
        GCHandle gch = GCHandle.FromIntPtr(new IntPtr(context));
        RFServerWrapper.RFServerWrapper serverWrapper = (RFServerWrapper.RFServerWrapper)gch.Target;
        IRFServerWrapperCallback serverCallback = serverWrapper.GetNativeCallback();
        RFWinClientConnection theClient = serverWrapper.GetClientWithIndex(clientIndex);
        if (theClient == null) {
            theClient = new RFWinClientConnection(server, clientIndex);
            serverWrapper.clients.Add(theClient);
        }
        // Fire the server callback
        serverCallback.RFServerWrapperClientDidConnect(theClient);
    }
    
    /// <summary>
    /// The disconnect callback fires with the index even when no client with that index was stored;
    /// only the list removal depends on finding it.
    /// </summary>
    internal static unsafe void HandleClientDisconnected(_RFServer* server, int clientIndex, void* context) {
        System.Diagnostics.Debug.WriteLine("RFServerClientDidDisconnect");
        GCHandle gch = GCHandle.FromIntPtr(new IntPtr(context));
        RFServerWrapper.RFServerWrapper serverWrapper = (RFServerWrapper.RFServerWrapper)gch.Target;
        IRFServerWrapperCallback serverCallback = serverWrapper.GetNativeCallback();
        RFWinClientConnection theClient = serverWrapper.GetClientWithIndex(clientIndex);
        if (theClient != null) {
            serverWrapper.clients.Remove(theClient);
        }
        // Fire the server callback
        serverCallback.RFServerWrapperClientDidDisconnect(clientIndex);
    }
    
    /// <summary>
    /// A visibility request for an index that is not in the clients list is dropped without calling
    /// back.
    /// </summary>
    internal static unsafe void HandleClientVisibilityRequest(_RFServer* server, int clientIndex, void* context) {
        System.Diagnostics.Debug.WriteLine("RFServerClientWantsVisibilityPermission");
        GCHandle gch = GCHandle.FromIntPtr(new IntPtr(context));
        RFServerWrapper.RFServerWrapper serverWrapper = (RFServerWrapper.RFServerWrapper)gch.Target;
        IRFServerWrapperCallback serverCallback = serverWrapper.GetNativeCallback();
        RFWinClientConnection client = serverWrapper.GetClientWithIndex(clientIndex);
        if (client != null) {
            serverCallback.RFServerWrapperClientWantsVisibilityPermission(client);
        }

    }

    internal static unsafe void HandleServerStarted(_RFServer* server, void* context) {
        Logger.P("Server started");
        GCHandle gch = GCHandle.FromIntPtr(new IntPtr(context));
        RFServerWrapper.RFServerWrapper serverWrapper = (RFServerWrapper.RFServerWrapper)gch.Target;
        IRFServerWrapperCallback serverCallback = serverWrapper.GetNativeCallback();
        // Fire the server callback
        serverCallback.RFServerWrapperDidStart();
    }

    /// <summary>
    /// Only logs; no callback is forwarded to the wrapper.
    /// </summary>
    internal static unsafe void HandleServerStopped(_RFServer* server, void* context) {
        Logger.P("Server stopped");
    }

    internal static unsafe void HandleShowOnscreenCode(_RFServer* server, sbyte *onscreenCode, void* context) {
        System.Diagnostics.Debug.WriteLine("RFServerShowOnscreenCode");
        // The raw C string is wrapped in an SQString and read back as a C string to build the
        // managed code string.
        string code = new string(SQStringCString(SQStringWithCString(onscreenCode, 0u)));
        GCHandle gch = GCHandle.FromIntPtr(new IntPtr(context));
        RFServerWrapper.RFServerWrapper serverWrapper = (RFServerWrapper.RFServerWrapper)gch.Target;
        IRFServerWrapperCallback serverCallback = serverWrapper.GetNativeCallback();
        // Fire the server callback
        serverCallback.RFServerWrapperShowOnScreenCode(code);
    }
    
    internal static unsafe void HandleNetworkListUpdated(_RFServer* server, void* context) {
        GCHandle gch = GCHandle.FromIntPtr(new IntPtr(context));
        RFServerWrapper.RFServerWrapper serverWrapper = (RFServerWrapper.RFServerWrapper)gch.Target;
        // Fire the server callback
        serverWrapper.GetNativeCallback().RFServerWrapperUpdatedNetworkList();
    }

    /// <summary>
    /// The hide event needs no client or arguments; it just forwards to the wrapper's callback.
    /// </summary>
    internal static unsafe void HandleHideOnscreenCode(_RFServer *server, void* context) {
        System.Diagnostics.Debug.WriteLine("RFServerHideOnscreenCode");
        GCHandle gch = GCHandle.FromIntPtr(new IntPtr(context));
        RFServerWrapper.RFServerWrapper serverWrapper = (RFServerWrapper.RFServerWrapper)gch.Target;
        IRFServerWrapperCallback serverCallback = serverWrapper.GetNativeCallback();
        // Fire the server callback
        serverCallback.RFServerWrapperHideOnScreenCode();
    }

    /// <summary>
    /// The blank screen goes to whichever render manager the wrapper uses: the classic manager
    /// takes an explicit true flag, while the Win7/8 manager takes only the client index.
    /// </summary>
    internal static unsafe void HandleMirroringBlankClient(_RFServer *server, int clientIndex, void* context) {
        System.Diagnostics.Debug.WriteLine("RFServerMirroringBlankClient");
        Logger.V("Blanking screen");
        GCHandle gch = GCHandle.FromIntPtr(new IntPtr(context));
        RFServerWrapper.RFServerWrapper serverWrapper = (RFServerWrapper.RFServerWrapper)gch.Target;
        if (serverWrapper.useClassicRenderer)
            RFD3DRenderManagerSetMirroringShowBlankScreen(serverWrapper.classicRenderManager, clientIndex, true);
        else
            RFD3DWin78RenderManagerShowMirroringBlankScreen(serverWrapper.renderManager, clientIndex);
    }

    #endregion

}
