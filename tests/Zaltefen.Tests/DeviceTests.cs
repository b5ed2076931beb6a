/*
 * Runs end-to-end tests of the wrapper against the engine simulator. Each test builds a Receiver,
 * which starts the wrapper on its own thread, then drives devices, remotes and capture hardware
 * through RFEngineSimulator's static calls. It checks both the wrapper's state and the callback
 * text that Receiver records. Events are matched by exact text, so the strings here must follow
 * the formats built in Callbacks. The streaming states these tests expect are 1 for audio, 2 for
 * mirroring and 3 for video. Every test disposes its Receiver in a using block, which stops the
 * wrapper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RFServerWrapper;

public unsafe class DeviceTests {
	[Fact]
	public void ADeviceConnectsMirrorsAndDisconnects() {
		using (Receiver r = new Receiver()) {
			// The third argument is the device id, which the test reads back through
			// GetClientWithIndex. The returned index is the one every later callback for this
			// device carries.
			int pad = RFEngineSimulator.ConnectDevice("Pad A", RFWinClientDeviceType.DeviceTypeIPad, "pad-a");
			// The device type appears as its ulong value, matching the text Callbacks builds for
			// ClientDidConnect.
			Assert.True(r.Callbacks.Has($"ClientDidConnect {pad} Pad A {(ulong)RFWinClientDeviceType.DeviceTypeIPad}"));
			Assert.Equal("pad-a", r.Wrapper.GetClientWithIndex(pad).Id);
			RFEngineSimulator.SetMirroringFrame(pad, 1024, 768);
			// A one-colour frame given as three channel values. Sent after the frame size is set,
			// it is expected to have raised the frame-size, streaming-state 2 and pixel-buffer
			// callbacks checked next.
			RFEngineSimulator.SendFrame(pad, 255, 0, 0);
			Assert.True(r.Callbacks.Has($"MirroringDidSetClientFrame {pad} 1024x768"));
			Assert.True(r.Callbacks.Has($"StreamingState {pad} 2"));
			Assert.True(r.Callbacks.Has($"HasMirroringPixelBuffer {pad} True"));
			RFEngineSimulator.DisconnectDevice(pad);
			Assert.True(r.Callbacks.Has($"ClientDidDisconnect {pad}"));
			// Once the device disconnects, its index no longer resolves to a client.
			Assert.Null(r.Wrapper.GetClientWithIndex(pad));

			int phone = r.Mirror("Phone B");
			Assert.NotNull(r.Wrapper.GetClientWithIndex(phone));
			// Removing a client from the wrapper side must raise the same disconnect callback as a
			// device leaving on its own.
			r.Wrapper.RemoveAllConnectionsForClient(phone);
			Assert.Null(r.Wrapper.GetClientWithIndex(phone));
			Assert.True(r.Callbacks.Has($"ClientDidDisconnect {phone}"));
		}
	}

	[Fact]
	public void ALocalCameraIsNeverGivenAMirroringRenderer() {
		using (Receiver r = new Receiver()) {
			int camera = RFEngineSimulator.ConnectDevice("Camera", RFWinClientDeviceType.RFWinClientDeviceLocalCamera);
			RFEngineSimulator.SetMirroringFrame(camera, 640, 480);
			// No frame-size callback may be raised for a local camera. Renderer(false, index) asks
			// for the mirroring renderer and Renderer(true, index) for the video one, as the
			// orientation test shows.
			Assert.DoesNotContain(r.Callbacks.Events, e => e.StartsWith("MirroringDidSetClientFrame"));
			Assert.Null(Module1.RenderManager(r.Wrapper.renderManager).Renderer(false, camera));
		}
	}

	[Fact]
	public void DevicesWaitForTheTeachersPermissionWhenTheModeIsPrompt() {
		// The before hook runs after Receiver has set Show, so PromptUserIfNecessary replaces it
		// before NativeRun starts.
		using (Receiver r = new Receiver(before: w => w.SetDeviceStartupVisibilityMode(RFServerWrapperDeviceStartupVisibility.PromptUserIfNecessary))) {
			int pad = r.Mirror("Pad");
			Assert.True(r.Callbacks.Has($"ClientWantsVisibilityPermission {pad}"));
			Assert.False(r.Wrapper.GetClientWithIndex(pad).IsVisible);
			// Answering the permission prompt with Show makes the hidden client visible.
			r.Wrapper.SetDeviceStartupVisibility(pad, RFServerWrapperDeviceStartupVisibility.Show);
			Assert.True(r.Wrapper.GetClientWithIndex(pad).IsVisible);
		}
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ForcedOrientationRebuildsTheRendererWithTheCompensatedRotation(bool classicRenderer) {
		using (Receiver r = new Receiver(classicRenderer: classicRenderer)) {
			// A 1024x768 frame is expected to report orientation 3, and turning it to 768x1024 to
			// report 1.
			int pad = r.Mirror("Pad", 1024, 768);
			RFWinClientConnection client = r.Wrapper.GetClientWithIndex(pad);
			Assert.Equal(3, client.Orientation);
			RFEngineSimulator.SetMirroringFrame(pad, 768, 1024);
			Assert.Equal(1, client.Orientation);
			// Forcing LandscapeLeft on a client whose frame is now portrait is expected to give a
			// 270-degree rotation. The same value must show on the connection and on the renderer
			// in whichever render manager Setup chose, and as orientation 3 inside the engine.
			r.Wrapper.SetClientForcedOrientation(client, RFServerWrapperDeviceOrientation.DeviceOrientationLandscapeLeft, RFServerWrapperCurrentlyStreaming.Mirroring);
			// Setup's second argument picks the classic manager, so the renderer is read from the
			// matching one.
			EngineRenderManager renderers = classicRenderer ? Module1.RenderManager(r.Wrapper.classicRenderManager) : Module1.RenderManager(r.Wrapper.renderManager);
			Assert.Equal(270, client.ForcedRotation);
			Assert.Equal(270, renderers.Renderer(false, pad).Rotation);
			Assert.Equal(3, Module1.RFServerGetClientForcedOrientation(r.Wrapper.server, pad));

			RFEngineSimulator.PlayVideo(pad, 1280, 720, 60);
			// Forcing an orientation while video streams must leave the video renderer at the
			// video's own 1280x720, with its sides not swapped.
			r.Wrapper.SetClientForcedOrientation(client, RFServerWrapperDeviceOrientation.RFServerWrapperDeviceOrientationPortraitBottom, RFServerWrapperCurrentlyStreaming.StreamingVideo);
			Assert.Equal(new[] { 1280, 720 }, new[] { renderers.Renderer(true, pad).Width, renderers.Renderer(true, pad).Height });
		}
	}

	[Fact]
	public void AClientsShownStateFollowsTheTeacherAndThePairedDirector() {
		using (Receiver r = new Receiver()) {
			int pad = r.Mirror("Pad");
			RFWinClientConnection client = r.Wrapper.GetClientWithIndex(pad);
			Assert.True(client.IsVisible);
			r.Wrapper.SetClientVisibility(pad, false);
			Assert.False(client.IsVisible);
			r.Wrapper.SetClientVisibility(pad, true);
			Assert.True(client.IsVisible);
			r.Wrapper.SetClientEmphasized(pad, true);
			Assert.True(client.IsEmphasized);

			int director = RFEngineSimulator.RequestRemotePairing("Director", "4321");
			// Counted before any paired update, so the check below can demand exactly one more.
			int raised = r.Callbacks.Events.Count(e => e == $"RemoteUpdateVisibility {pad}");
			// The director is not paired yet, so this update must not change the client.
			RFEngineSimulator.DirectorUpdateClient(director, pad, false, false, 2, true);
			Assert.True(client.IsVisible);
			r.Wrapper.SendRemotePairCode("4321", director);
			RFEngineSimulator.DirectorUpdateClient(director, pad, false, false, 2, true);
			Assert.Equal(raised + 1, r.Callbacks.Events.Count(e => e == $"RemoteUpdateVisibility {pad}"));
			// The four values the director sent: hidden, not emphasized, scale mode 2 and
			// recording wanted.
			Assert.Equal((false, false, 2, true), (client.IsVisible, client.IsEmphasized, client.ScaleMode, client.WantsToBeRecording));
			Assert.True(r.Callbacks.Has($"RemoteUpdateScale {pad}"));
		}
	}

	[Fact]
	public void AVideoPlaysPausesSeeksAndStops() {
		using (Receiver r = new Receiver()) {
			int pad = RFEngineSimulator.ConnectDevice("Pad", RFWinClientDeviceType.DeviceTypeIPad);
			// 120 is the duration, and the first progress report is expected at position 0 of it.
			RFEngineSimulator.PlayVideo(pad, 1280, 720, 120);
			Assert.True(r.Callbacks.Has($"VideoDidSetClientFrame {pad} 1280x720"));
			Assert.True(r.Callbacks.Has($"VideoProgress {pad} 0/120"));
			Assert.True(r.Callbacks.Has($"StreamingState {pad} 3"));
			r.Wrapper.PauseVideoForClient(pad);
			// State 2 from VideoDidChangeState is the paused state these checks expect.
			Assert.True(r.Callbacks.Has($"VideoDidChangeState {pad} 2"));
			Assert.False(r.Wrapper.GetIsPlayingVideoForClient(pad));
			r.Wrapper.PlayVideoForClient(pad);
			Assert.True(r.Wrapper.GetIsPlayingVideoForClient(pad));
			// The first argument is the seek position, echoed back as 30 in VideoDidSeek.
			r.Wrapper.SeekVideoForClient(30, pad);
			Assert.True(r.Callbacks.Has($"VideoDidSeek {pad} 30"));
			RFEngineSimulator.StopVideo(pad);
			Assert.True(r.Callbacks.Has($"VideoDidStop {pad}"));
		}
	}

	[Fact]
	public void AVideoEndingWhileMirroringFallsBackToMirroring() {
		using (Receiver r = new Receiver()) {
			int pad = r.Mirror("Pad");
			RFEngineSimulator.PlayVideo(pad, 1280, 720, 60);
			RFEngineSimulator.StopVideo(pad);
			// A video ending while the device mirrors must not raise VideoDidStop, and the latest
			// streaming state must return to 2.
			Assert.DoesNotContain($"VideoDidStop {pad}", r.Callbacks.Events);
			Assert.Equal($"StreamingState {pad} 2", r.Callbacks.Events.Last(e => e.StartsWith("StreamingState")));
		}
	}

	[Fact]
	public void StreamedAudioReportsItsSongInfo() {
		using (Receiver r = new Receiver()) {
			int phone = RFEngineSimulator.ConnectDevice("Phone", RFWinClientDeviceType.DeviceTypeIPhone7);
			RFEngineSimulator.StreamAudio(phone, "The Artist", "The Album", "The Track");
			Assert.True(r.Callbacks.Has($"StreamingState {phone} 1"));
			Assert.True(r.Callbacks.Has($"AudioHasSongInfo {phone} The Artist/The Album/The Track"));
		}
	}

	[Fact]
	public void ARecordingComposesFramesOnTheBackgroundAndEndsInAFile() {
		using (Receiver r = new Receiver()) {
			int pad = r.Mirror("Pad", 16, 8);
			// The third and fourth arguments give a 64 by 48 output. The zero size used further
			// down makes the output follow the client frame instead.
			r.Wrapper.SetRecordingProperties(0, 1, 64, 48, 30, 0, 0, 1);
			r.Wrapper.SetRecordingBackgroundColor(10, 20, 30);
			r.Wrapper.StartRecordingClient(pad, true);
			// Recorder states appear by enum name, the previous state first.
			Assert.True(r.Callbacks.Has("RecorderChangedState Stopped Started"));
			RFEngineSimulator.SendFrame(pad, 200, 100, 50);
			// One frame written of one expected.
			Assert.True(r.Callbacks.Has("RecorderProgress 1/1"));
			r.Wrapper.StopRecordingClient(pad);
			Assert.True(r.Callbacks.Has("RecorderHasFile raw"));
			Assert.Equal("RecorderChangedState Started Stopped", r.Callbacks.Events.Last());

			// RecordedFile holds the path from the latest RecorderHasFile. The raw file is one
			// frame at 4 bytes per pixel: 64*48*4 = 12288 bytes.
			byte[] frame = File.ReadAllBytes(r.Callbacks.RecordedFile);
			Assert.Equal(64 * 48 * 4, frame.Length);
			// The first pixel is background, so it holds the 10, 20, 30 colour with its channels
			// in reverse order.
			Assert.Equal(new byte[] { 30, 20, 10 }, frame.Take(3));
			// Byte offset of row 24, column 32: (24*64 + 32)*4 = 6272. Here the 16x8 client frame
			// is drawn over the background, its 200, 100, 50 fill stored as 50, 100, 200.
			int centre = ((48 / 2) * 64 + 64 / 2) * 4;
			Assert.Equal(new byte[] { 50, 100, 200 }, frame.Skip(centre).Take(3));

			// A width and height of 0 give output at the client's own 16x8 size. The file is then
			// 16*8*4 = 512 bytes and starts with the client's colour, not the background.
			r.Wrapper.SetRecordingProperties(0, 1, 0, 0, 30, 0, 0, 1);
			r.Wrapper.StartRecordingClient(pad, true);
			RFEngineSimulator.SendFrame(pad, 200, 100, 50);
			r.Wrapper.StopRecordingClient(pad);
			frame = File.ReadAllBytes(r.Callbacks.RecordedFile);
			Assert.Equal(16 * 8 * 4, frame.Length);
			Assert.Equal(new byte[] { 50, 100, 200 }, frame.Take(3));
		}
	}

	[Fact]
	public void ALiveStreamWritesNoFile() {
		using (Receiver r = new Receiver()) {
			int pad = r.Mirror("Pad", 16, 8);
			// A live stream starts with the second argument false and a stream target and key. It
			// changes recorder state like a recording but must report no file.
			r.Wrapper.StartRecordingClientWithUserInfo(pad, false, "RealTime", "rtmp://stream.test/live", "key");
			Assert.True(r.Callbacks.Has("RecorderChangedState Stopped Started"));
			r.Wrapper.StopRecordingClient(pad);
			Assert.DoesNotContain(r.Callbacks.Events, e => e.StartsWith("RecorderHasFile"));
			Assert.True(r.Callbacks.Has("RecorderChangedState Started Stopped"));
		}
	}

	[Fact]
	public void ARemotePairsWithItsCodeAndCanBeDeniedOrUnpaired() {
		using (Receiver r = new Receiver()) {
			int director = RFEngineSimulator.RequestRemotePairing("Director", "4321");
			Assert.True(r.Callbacks.Has($"RemoteAuthorization Director {director}"));
			// A wrong code must leave the request pending and raise no settled authorization.
			r.Wrapper.SendRemotePairCode("1111", director);
			Assert.True(RFEngineSimulator.IsRemotePairingPending(director));
			Assert.False(r.Callbacks.Has("RemoteAuthorization Director -1"));
			r.Wrapper.SendRemotePairCode("4321", director);
			// RemoteAuthorization with id -1 is expected once a request is settled, both on the
			// right code and on denial below.
			Assert.True(r.Callbacks.Has("RemoteAuthorization Director -1"));
			Assert.True(r.Callbacks.Has($"RemoteDidConnect Director {director}"));
			Assert.True(r.Wrapper.IsDirectorConnected());
			Assert.Equal("Director", r.Wrapper.GetConnectedDirectorName());
			// The paired list then holds just this remote, by id and name.
			Assert.Equal(new[] { (director, "Director") }, r.Wrapper.GetPairedRemotesList().Select(d => (d.Id, d.Name)));

			int other = RFEngineSimulator.RequestRemotePairing("Other", "0000");
			r.Wrapper.DenyRemotePairing(other);
			Assert.False(RFEngineSimulator.IsRemotePairingPending(other));
			Assert.True(r.Callbacks.Has("RemoteAuthorization Other -1"));

			// Unpairing must empty the list and raise RemoteDidDisconnect.
			r.Wrapper.UnpairRemote(director);
			Assert.Empty(r.Wrapper.GetPairedRemotesList());
			Assert.True(r.Callbacks.Has($"RemoteDidDisconnect {director}"));
		}
	}

	[Fact]
	public void CapturesRunWithTheDevicesPluggedIn() {
		using (Receiver r = new Receiver()) {
			// The first argument picks the kind, false for an audio input and true for a camera. A
			// null name, used further down, unplugs the device.
			RFEngineSimulator.PlugDevice(false, "mic-1", "USB Microphone");
			RFEngineSimulator.PlugDevice(true, "cam-1", "USB Camera");
			Assert.True(r.Callbacks.Has("AudioInputDeviceUpdated"));
			Assert.True(r.Callbacks.Has("SystemDeviceStateChanged"));
			Assert.Contains(r.Wrapper.GetAudioInputDevices(), d => d.Id == "mic-1" && d.Name == "USB Microphone");
			RFWinWebcamDevice camera = r.Wrapper.GetWebcamDevices().Single(d => d.Id == "cam-1");

			string device;
			r.Wrapper.StartRecordingVoiceOver("mic-1");
			r.Wrapper.SetVoiceOverVolume(0.5);
			Assert.True(RFEngineSimulator.IsCapturing(false, out device));
			Assert.Equal("mic-1", device);
			// Starting voice-over on a device marks that device as selected in the wrapper's list.
			Assert.True(r.Wrapper.GetAudioInputDevices().Single(d => d.Id == "mic-1").IsSelected);
			r.Wrapper.StopRecordingVoiceOver();
			Assert.False(RFEngineSimulator.IsCapturing(false, out device));

			r.Wrapper.SetCameraCaptureDevice(camera);
			r.Wrapper.ToggleCameraRecording(true);
			Assert.True(RFEngineSimulator.IsCapturing(true, out device));
			Assert.Equal("cam-1", device);
			Assert.True(r.Wrapper.GetWebcamDevices().Single().IsSelected);
			// Passing null deselects the camera.
			r.Wrapper.SetCameraCaptureDevice(null);
			Assert.False(r.Wrapper.GetWebcamDevices().Single().IsSelected);
			r.Wrapper.SetCameraCaptureDevice(camera);
			// Unplugging the selected camera is expected to stop its capture.
			RFEngineSimulator.PlugDevice(true, "cam-1", null);
			Assert.False(RFEngineSimulator.IsCapturing(true, out device));
			r.Wrapper.ToggleCameraRecording(false);

			// Toggles to the opposite of the current state, and the checks expect it to have
			// started off.
			r.Wrapper.ToggleDisplayCapture(!r.Wrapper.DisplayCaptureEnabled);
			Assert.True(r.Wrapper.DisplayCaptureEnabled);
			Assert.True(r.Callbacks.Has("DisplayCaptureToggled True"));
			// Leaves no microphone plugged in the simulator once the test ends.
			RFEngineSimulator.PlugDevice(false, "mic-1", null);
		}
	}

	[Fact]
	public void LayoutsTileTheWindowsWithinTheirScreen() {
		using (Receiver r = new Receiver()) {
			// The screen spans x 100 to 1700 and y 0 to 1800.
			RFWinLayoutScreen screen = new RFWinLayoutScreen { rect = new RFWinLayoutRect { x = 100, y = 0, width = 1600, height = 1800 } };
			// Three portrait 768x1024 devices, each with a current rect off screen at x -500.
			// Device 0 has emphasizeFactor 2.
			List<RFWinLayoutDevice> devices = Enumerable.Range(0, 3).Select(i => new RFWinLayoutDevice {
				context = i, screen = screen, emphasizeFactor = i == 0 ? 2 : 1, fixedScale = 1, fixedTopSpace = 30,
				currentRect = new RFWinLayoutRect { x = -500, y = 0, width = 300, height = 400 },
				desiredRect = new RFWinLayoutRect { width = 768, height = 1024 },
			}).ToList();
			r.Wrapper.ComputeLayouts(devices, new List<RFWinLayoutScreen> { screen }, false);
			foreach (RFWinLayoutDevice d in devices) {
				RFWinLayoutRect b = d.bestRect;
				// Every best rect must lie inside the screen.
				Assert.True(b.x >= 100 && b.y >= 0 && b.x + b.width <= 1700 && b.y + b.height <= 1800, $"{b.x},{b.y} {b.width}x{b.height}");
				// The 30-pixel fixed top space is left out of the aspect check, so width / (height
				// - 30) must equal 768/1024 = 0.75 to three decimals.
				Assert.Equal(768.0 / 1024, b.width / (b.height - 30), 3);
				// Two rects overlap only when each starts before the other ends on both axes, so
				// no pair may pass this test.
				Assert.DoesNotContain(devices.Where(o => o != d), o => b.x < o.bestRect.x + o.bestRect.width && o.bestRect.x < b.x + b.width && b.y < o.bestRect.y + o.bestRect.height && o.bestRect.y < b.y + b.height);
			}
			// The emphasized device must come out wider than an ordinary one.
			Assert.True(devices[0].bestRect.width > devices[1].bestRect.width);

			// Second pass: the current and best rects already sit at x 200, 600 and 1000, inside
			// the screen and apart. The layout is expected to keep those x positions.
			devices.ForEach(d => d.currentRect = d.bestRect = new RFWinLayoutRect { x = 200 + 400 * d.context, y = 10, width = 300, height = 400 });
			r.Wrapper.ComputeLayouts(devices, new List<RFWinLayoutScreen> { screen }, false);
			Assert.All(devices, d => Assert.Equal(200 + 400 * d.context, d.bestRect.x));
		}
	}

	[Fact]
	public void AScreenshotIsTheClientsLastFrameAndRenderersTakeTheirAdapterPoint() {
		using (Receiver r = new Receiver()) {
			int pad = r.Mirror("Pad", 4, 2);
			// No frame has arrived yet, so no screenshot is expected.
			Assert.Null(r.Wrapper.TakeScreenshot(pad));
			RFEngineSimulator.SendFrame(pad, 200, 100, 50);
			// The result is a BMP with the BM signature, the width at byte 18 and the height at
			// byte 22. A height of -2 means rows stored top-down, and pixels start at byte 54,
			// after the 14-byte file header and the 40-byte info header.
			byte[] bmp = r.Wrapper.TakeScreenshot(pad);
			Assert.Equal("BM", System.Text.Encoding.ASCII.GetString(bmp, 0, 2));
			Assert.Equal(new[] { 4, -2 }, new[] { BitConverter.ToInt32(bmp, 18), BitConverter.ToInt32(bmp, 22) });
			Assert.Equal(new byte[] { 50, 100, 200 }, bmp.Skip(54).Take(3));

			// Starts non-zero so the check below proves the call wrote zero into it.
			IntPtr surface = new IntPtr(1);
			r.Wrapper.RendererMirroringGetBackBuffer(pad, ref surface);
			Assert.Equal(IntPtr.Zero, surface);
			Assert.True(r.Wrapper.RendererMirroringSetAdapterPoint(pad, 10, 20));
			// No video has played for this client, and the video renderer's call is expected to
			// return false.
			Assert.False(r.Wrapper.RendererVideoSetAdapterPoint(pad, 10, 20));
		}
	}
}
