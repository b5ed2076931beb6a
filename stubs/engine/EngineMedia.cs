// Stand-in for the native engine's recorder, screenshot and window-layout functions. The recorder
// writes the frames it composes as raw 32-bit BGRA pictures, one after another, to a ".raw" file
// in the temporary folder; it encodes no video and streams to no endpoint.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using RFServerWrapper;

/// <summary>
/// A device window to place: where it is, the content size it wants and how it may scale. The
/// layout writes the place it chose into bestRect.
/// </summary>
public struct _RFLayoutDevice {
	public RFWinLayoutRect currentRect, desiredRect, bestRect;
	public int screen, scaleMode;
	public double emphasizeFactor, fixedScale, fixedTopSpace;
}

internal unsafe partial class Module1 {
	internal static void RFServerRecordingSetProperties(_RFServer* s, int mode, int quality, int width, int height, float frameRate, int resolution, int streamingMode, int streamingQuality) {
		EngineRecorder r = Server(s).Recorder;
		r.StreamingMode = streamingMode;
		r.StreamingQuality = streamingQuality;
		r.Mode = mode;
		r.Quality = quality;
		r.Width = width;
		r.Height = height;
		r.FrameRate = frameRate;
		r.Resolution = resolution;
	}

	internal static void RFServerRecordingSetBackgroundColor(_RFServer* s, int r, int g, int b) {
		EngineRecorder recorder = Server(s).Recorder;
		recorder.BackgroundR = r;
		recorder.BackgroundG = g;
		recorder.BackgroundB = b;
	}

	/// <summary>
	/// This recorder draws no watermark.
	/// </summary>
	internal static void RFServerRecordingSetWatermark(_RFServer* s, void* image, int width, int height) {
	}

	/// <summary>
	/// Starts recording one client. Without a stream endpoint the frames go to a file.
	/// </summary>
	internal static void RFServerRecordingStartClient(_RFServer* s, int clientIndex, bool showFrame, _SQString* encodingType, _SQString* streamEndpoint, _SQString* streamName) {
		EngineServer e = Server(s);
		EngineRecorder r = e.Recorder;
		if (r.ClientIndex >= 0 || e.Client(clientIndex) == null)
			return;
		r.ClientIndex = clientIndex;
		r.ShowFrame = showFrame;
		r.EncodingType = SQStringValue(encodingType);
		r.StreamEndpoint = SQStringValue(streamEndpoint);
		r.StreamName = SQStringValue(streamName);
		r.Frames = 0;
		if (string.IsNullOrEmpty(r.StreamEndpoint)) {
			r.Path = Path.Combine(Path.GetTempPath(), "Recording " + clientIndex + " " + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".raw");
			r.File = File.Create(r.Path);
		}
		e.Callbacks.recorderChangedState(s, _RFRecorderState.RFRecorderStateStopped, _RFRecorderState.RFRecorderStateStarted, e.Context);
	}

	/// <summary>
	/// Draws the frame centred on a canvas of the recording size filled with the background colour,
	/// appends it and reports the progress. At 0×0 (automatic) the canvas is the frame's size.
	/// </summary>
	internal static void EngineRecordFrame(EngineServer e, EngineClient c) {
		EngineRecorder r = e.Recorder;
		if (r.ClientIndex != c.Index)
			return;
		bool automatic = r.Width == 0 && r.Height == 0;
		int canvasWidth = automatic ? c.LastFrameWidth : r.Width, canvasHeight = automatic ? c.LastFrameHeight : r.Height;
		byte[] canvas = new byte[canvasWidth * canvasHeight * 4];
		for (int i = 0; i < canvas.Length; i += 4) {
			canvas[i] = (byte)r.BackgroundB;
			canvas[i + 1] = (byte)r.BackgroundG;
			canvas[i + 2] = (byte)r.BackgroundR;
			canvas[i + 3] = 255;
		}
		int left = (canvasWidth - c.LastFrameWidth) / 2, top = (canvasHeight - c.LastFrameHeight) / 2;
		for (int y = Math.Max(0, -top); y < c.LastFrameHeight && y + top < canvasHeight; y++) {
			int x0 = Math.Max(0, -left), width = Math.Min(c.LastFrameWidth, canvasWidth - left) - x0;
			if (width > 0)
				Buffer.BlockCopy(c.LastFrame, (y * c.LastFrameWidth + x0) * 4, canvas, ((y + top) * canvasWidth + left + x0) * 4, width * 4);
		}
		if (r.File != null)
			r.File.Write(canvas, 0, canvas.Length);
		r.Frames++;
		e.Callbacks.recorderProgress(e.Handle, r.Frames, r.Frames, e.Context);
	}

	/// <summary>
	/// Closes the file, hands it on and reports the recorder stopped.
	/// </summary>
	internal static void RFServerRecordingStopClient(_RFServer* s, bool finish, bool notify, int clientIndex) {
		EngineServer e = Server(s);
		EngineRecorder r = e.Recorder;
		if (r.ClientIndex != clientIndex)
			return;
		r.ClientIndex = -1;
		if (r.File != null) {
			r.File.Dispose();
			r.File = null;
			IntPtr path = Marshal.StringToHGlobalAnsi(r.Path), extension = Marshal.StringToHGlobalAnsi("raw");
			e.Callbacks.recorderFileReady(s, (sbyte*)path, (sbyte*)extension, e.Context);
			Marshal.FreeHGlobal(path);
			Marshal.FreeHGlobal(extension);
		}
		e.Callbacks.recorderChangedState(s, _RFRecorderState.RFRecorderStateStarted, _RFRecorderState.RFRecorderStateStopped, e.Context);
	}

	/// <summary>
	/// The client's last frame as a 32-bit BMP file, allocated for the caller to free. Returns
	/// false when the client has sent no frame.
	/// </summary>
	internal static bool RFServerTakeScreenshot(_RFServer* s, int clientIndex, byte** data, uint* size) {
		EngineClient c = Server(s).Client(clientIndex);
		if (c == null || c.LastFrame == null)
			return false;
		MemoryStream bmp = new MemoryStream();
		BinaryWriter w = new BinaryWriter(bmp);
		w.Write((ushort)0x4D42);
		w.Write(54 + c.LastFrame.Length);
		w.Write(0);
		w.Write(54);
		w.Write(40);
		w.Write(c.LastFrameWidth);
		w.Write(-c.LastFrameHeight);
		w.Write((ushort)1);
		w.Write((ushort)32);
		w.Write(0);
		w.Write(c.LastFrame.Length);
		w.Write(2835);
		w.Write(2835);
		w.Write(0);
		w.Write(0);
		w.Write(c.LastFrame);
		*size = (uint)bmp.Length;
		*data = (byte*)Marshal.AllocHGlobal((int)bmp.Length);
		Marshal.Copy(bmp.ToArray(), 0, (IntPtr)(*data), (int)bmp.Length);
		return true;
	}

	static bool EngineContains(RFWinLayoutRect outer, RFWinLayoutRect inner) {
		return inner.x >= outer.x && inner.y >= outer.y && inner.x + inner.width <= outer.x + outer.width && inner.y + inner.height <= outer.y + outer.height;
	}

	/// <summary>
	/// Tiles the device windows of each screen in a grid, row by row. Within a row an emphasized
	/// device gets a wider cell, in proportion to its factor. Each window keeps its content's
	/// aspect ratio, with the fixed top space added above it, and is centred in its cell; a window
	/// that does not stretch to fit grows no larger than its fixed scale (half of it for scale mode
	/// 2). Without forceArrange, windows that all lie within a screen stay where they are.
	/// </summary>
	internal static void RFLayoutCompute(_RFLayoutDevice* devices, int deviceCount, RFWinLayoutRect* screens, int screenCount, bool forceArrange) {
		if (screenCount == 0)
			return;
		bool allOnScreen = true;
		for (int i = 0; i < deviceCount; i++) {
			int screen = devices[i].screen;
			if (screen < 0 || screen >= screenCount || !EngineContains(screens[screen], devices[i].currentRect))
				allOnScreen = false;
		}
		for (int screen = 0; screen < screenCount; screen++) {
			List<int> placed = Enumerable.Range(0, deviceCount).Where(i => devices[i].screen == screen || ((devices[i].screen < 0 || devices[i].screen >= screenCount) && screen == 0)).ToList();
			int columns = (int)Math.Ceiling(Math.Sqrt(placed.Count));
			int rows = columns == 0 ? 0 : (placed.Count + columns - 1) / columns;
			RFWinLayoutRect area = screens[screen];
			for (int row = 0; row < rows; row++) {
				List<int> inRow = placed.Skip(row * columns).Take(columns).ToList();
				double weights = inRow.Sum(i => Math.Max(devices[i].emphasizeFactor, 1));
				double x = area.x, cellHeight = area.height / rows;
				foreach (int i in inRow) {
					_RFLayoutDevice* d = &devices[i];
					double cellWidth = area.width * Math.Max(d->emphasizeFactor, 1) / weights;
					if (!forceArrange && allOnScreen) {
						d->bestRect = d->currentRect;
					} else {
						double scale = Math.Min(cellWidth / Math.Max(d->desiredRect.width, 1), Math.Max(cellHeight - d->fixedTopSpace, 1) / Math.Max(d->desiredRect.height, 1));
						if (d->scaleMode != 0)
							scale = Math.Min(scale, d->fixedScale * (d->scaleMode == 2 ? 0.5 : 1));
						d->bestRect.width = d->desiredRect.width * scale;
						d->bestRect.height = d->desiredRect.height * scale + d->fixedTopSpace;
						d->bestRect.x = x + (cellWidth - d->bestRect.width) / 2;
						d->bestRect.y = area.y + row * cellHeight + (cellHeight - d->bestRect.height) / 2;
					}
					x += cellWidth;
				}
			}
		}
	}
}
