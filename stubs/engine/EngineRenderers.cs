// Stand-in for the native engine's two render managers: the classic Direct3D 9 one (RFD3D*) and the
// Direct3D 11 one (RFDX11RenderManager with its function table, the RFD3DWin78* functions and the
// renderer wrapper). They record each renderer they are asked to create and what it is given, and
// report success; nothing is drawn, so no window or back-buffer surface exists.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal sealed class EngineRenderer {
	internal int Width, Height, XInset, YInset, Rotation, WindowWidth, WindowHeight, AdapterX, AdapterY, Rebuilds, Frames;
	internal bool Blank, Dirty, AlertWhenRendered;
}

internal sealed unsafe class EngineRenderManager {
	internal readonly Dictionary<int, EngineRenderer> Mirroring = new Dictionary<int, EngineRenderer>();
	internal readonly Dictionary<int, EngineRenderer> Video = new Dictionary<int, EngineRenderer>();
	internal readonly HashSet<int> MirroringAlerts = new HashSet<int>(), VideoAlerts = new HashSet<int>();
	internal bool ShowWatermark = true;
	internal int Locks;
	internal _RFD3DRenderManager* Handle;
	internal delegate*<_RFD3DRenderManager*, int, bool, void*, void> BackBufferRefresh;
	internal delegate*<_RFD3DRenderManager*, int, void*, void> RendererHasRendered;
	internal void* Context;

	internal EngineRenderer Renderer(bool video, int clientIndex) {
		EngineRenderer renderer;
		(video ? Video : Mirroring).TryGetValue(clientIndex, out renderer);
		return renderer;
	}

	/// <summary>
	/// Creating a renderer for an index that has one rebuilds it with the new values.
	/// </summary>
	internal EngineRenderer Create(bool video, int clientIndex, int width, int height, int xInset, int yInset, int rotation) {
		EngineRenderer renderer = Renderer(video, clientIndex) ?? new EngineRenderer();
		renderer.Width = width;
		renderer.Height = height;
		renderer.XInset = xInset;
		renderer.YInset = yInset;
		renderer.Rotation = rotation;
		renderer.AlertWhenRendered |= (video ? VideoAlerts : MirroringAlerts).Remove(clientIndex);
		(video ? Video : Mirroring)[clientIndex] = renderer;
		return renderer;
	}

	/// <summary>
	/// A frame marks the back buffer dirty; the classic manager reports that, and a first render
	/// after an alert was armed.
	/// </summary>
	internal void SetPixelBuffer(bool video, int clientIndex) {
		EngineRenderer renderer = Renderer(video, clientIndex);
		if (renderer == null)
			return;
		renderer.Frames++;
		renderer.Dirty = true;
		if (BackBufferRefresh != null)
			BackBufferRefresh(Handle, clientIndex, video, Context);
		Render(video, clientIndex);
	}

	internal bool Render(bool video, int clientIndex) {
		EngineRenderer renderer = Renderer(video, clientIndex);
		if (renderer == null)
			return false;
		if (renderer.AlertWhenRendered && renderer.Frames > 0) {
			renderer.AlertWhenRendered = false;
			if (RendererHasRendered != null)
				RendererHasRendered(Handle, clientIndex, Context);
		}
		return true;
	}
}

internal unsafe partial class Module1 {
	internal static EngineRenderManager RenderManager(_RFD3DRenderManager* m) {
		return EngineState<EngineRenderManager>(m->state);
	}

	internal static EngineRenderManager RenderManager(RFDX11RenderManager* m) {
		return EngineState<EngineRenderManager>(m->state);
	}

	internal static _RFD3DRenderManager* RFD3DRenderManagerCreate(delegate*<_RFD3DRenderManager*, int, bool, void*, void> backBufferRefresh, delegate*<_RFD3DRenderManager*, int, void*, void> rendererHasRendered, void* context) {
		EngineRenderManager manager = new EngineRenderManager { BackBufferRefresh = backBufferRefresh, RendererHasRendered = rendererHasRendered, Context = context };
		manager.Handle = EngineHandle<_RFD3DRenderManager>(manager);
		return manager.Handle;
	}

	internal static _RFD3D9Renderer* RFD3DRenderManagerCreateMirroringRenderer(_RFD3DRenderManager* m, int width, int height, int xInset, int yInset, int rotation, int clientIndex) {
		return EngineHandle<_RFD3D9Renderer>(RenderManager(m).Create(false, clientIndex, width, height, xInset, yInset, rotation));
	}

	internal static _RFD3D9Renderer* RFD3DRenderManagerCreateVideoRenderer(_RFD3DRenderManager* m, int width, int height, int rotation, int clientIndex) {
		return EngineHandle<_RFD3D9Renderer>(RenderManager(m).Create(true, clientIndex, width, height, 0, 0, rotation));
	}

	/// <summary>
	/// The renderers draw into no window.
	/// </summary>
	internal static HWND__* RFD3D9RendererGetHwnd(_RFD3D9Renderer* renderer) {
		return null;
	}

	internal static void RFD3DRenderManagerDestroyMirroringRenderer(_RFD3DRenderManager* m, int clientIndex) { RenderManager(m).Mirroring.Remove(clientIndex); }
	internal static void RFD3DRenderManagerDestroyVideoRenderer(_RFD3DRenderManager* m, int clientIndex) { RenderManager(m).Video.Remove(clientIndex); }
	internal static void RFD3DRenderManagerLockRenderer(_RFD3DRenderManager* m, int clientIndex) { RenderManager(m).Locks++; }
	internal static void RFD3DRenderManagerUnlockRenderer(_RFD3DRenderManager* m, int clientIndex) { RenderManager(m).Locks--; }
	internal static void RFD3DRenderManagerSetShowWatermark(_RFD3DRenderManager* m, bool show) { RenderManager(m).ShowWatermark = show; }
	internal static void RFD3DRenderManagerSetMirroringPixelBuffer(_RFD3DRenderManager* m, _SQPixelBuffer* pixelBuffer, int clientIndex) { RenderManager(m).SetPixelBuffer(false, clientIndex); }
	internal static void RFD3DRenderManagerSetVideoPixelBuffer(_RFD3DRenderManager* m, _SQPixelBuffer* pixelBuffer, int clientIndex) { RenderManager(m).SetPixelBuffer(true, clientIndex); }
	internal static void RFD3DRenderManagerRequestMirroringRender(_RFD3DRenderManager* m, int clientIndex) { RenderManager(m).Render(false, clientIndex); }
	internal static void RFD3DRenderManagerRequestVideoRender(_RFD3DRenderManager* m, int clientIndex) { RenderManager(m).Render(true, clientIndex); }

	internal static void RFD3DRenderManagerUpdateRenderer(_RFD3DRenderManager* m, int clientIndex) {
		foreach (EngineRenderer renderer in new[] { RenderManager(m).Renderer(false, clientIndex), RenderManager(m).Renderer(true, clientIndex) })
			if (renderer != null)
				renderer.Rebuilds++;
	}

	/// <summary>
	/// Reading the flag clears it: 1 when a frame arrived since the last read.
	/// </summary>
	internal static int EngineTakeDirty(EngineRenderer renderer) {
		if (renderer == null || !renderer.Dirty)
			return 0;
		renderer.Dirty = false;
		return 1;
	}

	internal static int RFD3DRenderManagerGetMirroringBackBufferDirty(_RFD3DRenderManager* m, int clientIndex) { return EngineTakeDirty(RenderManager(m).Renderer(false, clientIndex)); }
	internal static int RFD3DRenderManagerGetVideoBackBufferDirty(_RFD3DRenderManager* m, int clientIndex) { return EngineTakeDirty(RenderManager(m).Renderer(true, clientIndex)); }

	/// <summary>
	/// Armed before the renderer is created or rebuilt; its first rendered frame is reported.
	/// </summary>
	internal static void RFD3DRenderManagerSetAlertWhenMirroringRendererRendered(_RFD3DRenderManager* m, int clientIndex) { RenderManager(m).MirroringAlerts.Add(clientIndex); }
	internal static void RFD3DRenderManagerSetAlertWhenVideoRendererRendered(_RFD3DRenderManager* m, int clientIndex) { RenderManager(m).VideoAlerts.Add(clientIndex); }

	internal static void RFD3DRenderManagerSetMirroringShowBlankScreen(_RFD3DRenderManager* m, int clientIndex, bool show) {
		EngineRenderer renderer = RenderManager(m).Renderer(false, clientIndex);
		if (renderer != null)
			renderer.Blank = show;
	}

	internal static void RFD3DRenderManagerClearPreviousPixelBuffer(_RFD3DRenderManager* m, int clientIndex) {
		EngineRenderer renderer = RenderManager(m).Renderer(false, clientIndex);
		if (renderer != null)
			renderer.Frames = 0;
	}

	/// <summary>
	/// Nothing is drawn, so there is no surface to hand out.
	/// </summary>
	internal static IntPtr RFD3DRenderManagerGetBackBuffer(_RFD3DRenderManager* m, int clientIndex, bool video) {
		return IntPtr.Zero;
	}

	internal static bool EngineSetAdapterPoint(EngineRenderer renderer, int x, int y) {
		if (renderer == null)
			return false;
		renderer.AdapterX = x;
		renderer.AdapterY = y;
		return true;
	}

	internal static bool RFD3DRenderManagerSetAdapterPoint(_RFD3DRenderManager* m, int clientIndex, bool video, int x, int y) {
		return EngineSetAdapterPoint(RenderManager(m).Renderer(video, clientIndex), x, y);
	}

	// The Direct3D 11 manager. Its table returns HRESULT-style codes: 0 on success, E_FAIL when
	// the client has no renderer and E_INVALIDARG for an empty size.
	const int S_OK = 0, E_FAIL = unchecked((int)0x80004005), E_INVALIDARG = unchecked((int)0x80070057);

	internal static RFDX11RenderManager* RFD3DWin78RenderManagerCreate() {
		RFDX11RenderManager* m = (RFDX11RenderManager*)Marshal.AllocHGlobal(sizeof(RFDX11RenderManager));
		m->state = EngineRetain(new EngineRenderManager());
		m->vptr.createMirroringRenderer = &DX11CreateMirroringRenderer;
		m->vptr.createVideoRenderer = &DX11CreateVideoRenderer;
		m->vptr.setShowWatermark = &DX11SetShowWatermark;
		m->vptr.destroyRenderer = &DX11DestroyRenderer;
		m->vptr.dumpDirectX11Data = &DX11Dump;
		m->vptr.forceRebuildMirroringRenderer = &DX11ForceRebuildMirroring;
		m->vptr.forceRebuildVideoRenderer = &DX11ForceRebuildVideo;
		m->vptr.renderMirroringRenderer = &DX11RenderMirroring;
		m->vptr.renderVideoRenderer = &DX11RenderVideo;
		m->vptr.updateMirroringRendererWindowSize = &DX11UpdateMirroringWindowSize;
		m->vptr.updateVideoRendererWindowSize = &DX11UpdateVideoWindowSize;
		return m;
	}

	static int DX11Create(RFDX11RenderManager* m, bool video, int clientIndex, uint width, uint height, uint xInset, uint yInset, uint rotation) {
		if (width == 0 || height == 0)
			return E_INVALIDARG;
		RenderManager(m).Create(video, clientIndex, (int)width, (int)height, (int)xInset, (int)yInset, (int)rotation);
		return S_OK;
	}

	static int DX11CreateMirroringRenderer(RFDX11RenderManager* m, int clientIndex, uint width, uint height, uint xInset, uint yInset, uint rotation) { return DX11Create(m, false, clientIndex, width, height, xInset, yInset, rotation); }
	static int DX11CreateVideoRenderer(RFDX11RenderManager* m, int clientIndex, uint width, uint height, uint xInset, uint yInset, uint rotation) { return DX11Create(m, true, clientIndex, width, height, xInset, yInset, rotation); }
	static void DX11SetShowWatermark(RFDX11RenderManager* m, bool show) { RenderManager(m).ShowWatermark = show; }
	static void DX11Dump(RFDX11RenderManager* m) { Trace.WriteLine("DirectX 11 renderers: " + RenderManager(m).Mirroring.Count + " mirroring, " + RenderManager(m).Video.Count + " video"); }
	static int DX11Render(RFDX11RenderManager* m, bool video, int clientIndex) { return RenderManager(m).Render(video, clientIndex) ? S_OK : E_FAIL; }
	static int DX11RenderMirroring(RFDX11RenderManager* m, int clientIndex) { return DX11Render(m, false, clientIndex); }
	static int DX11RenderVideo(RFDX11RenderManager* m, int clientIndex) { return DX11Render(m, true, clientIndex); }

	static void DX11DestroyRenderer(RFDX11RenderManager* m, int clientIndex) {
		RenderManager(m).Mirroring.Remove(clientIndex);
		RenderManager(m).Video.Remove(clientIndex);
	}

	static void DX11ForceRebuild(RFDX11RenderManager* m, bool video, int clientIndex) {
		EngineRenderer renderer = RenderManager(m).Renderer(video, clientIndex);
		if (renderer != null)
			renderer.Rebuilds++;
	}

	static void DX11ForceRebuildMirroring(RFDX11RenderManager* m, int clientIndex) { DX11ForceRebuild(m, false, clientIndex); }
	static void DX11ForceRebuildVideo(RFDX11RenderManager* m, int clientIndex) { DX11ForceRebuild(m, true, clientIndex); }

	static int DX11UpdateWindowSize(RFDX11RenderManager* m, bool video, int clientIndex, uint width, uint height) {
		EngineRenderer renderer = RenderManager(m).Renderer(video, clientIndex);
		if (renderer == null)
			return E_FAIL;
		renderer.WindowWidth = (int)width;
		renderer.WindowHeight = (int)height;
		return S_OK;
	}

	static int DX11UpdateMirroringWindowSize(RFDX11RenderManager* m, int clientIndex, uint width, uint height) { return DX11UpdateWindowSize(m, false, clientIndex, width, height); }
	static int DX11UpdateVideoWindowSize(RFDX11RenderManager* m, int clientIndex, uint width, uint height) { return DX11UpdateWindowSize(m, true, clientIndex, width, height); }

	internal static void RFD3DWin78RenderManagerCreateMirroringRenderer(RFDX11RenderManager* m, int clientIndex, uint width, uint height, uint xInset, uint yInset, uint rotation) { DX11Create(m, false, clientIndex, width, height, xInset, yInset, rotation); }
	internal static void RFD3DWin78RenderManagerCreateVideoRenderer(RFDX11RenderManager* m, int clientIndex, uint width, uint height, uint xInset, uint yInset, uint rotation) { DX11Create(m, true, clientIndex, width, height, xInset, yInset, rotation); }
	internal static void RFD3DWin78RenderManagerSetMirroringPixelBuffer(RFDX11RenderManager* m, int clientIndex, _SQPixelBuffer* pixelBuffer) { RenderManager(m).SetPixelBuffer(false, clientIndex); }
	internal static void RFD3DWin78RenderManagerSetVideoPixelBuffer(RFDX11RenderManager* m, int clientIndex, _SQPixelBuffer* pixelBuffer) { RenderManager(m).SetPixelBuffer(true, clientIndex); }
	internal static IntPtr RFD3DWin78RenderManagerGetBackBuffer(RFDX11RenderManager* m, int clientIndex, bool video) { return IntPtr.Zero; }
	internal static bool RFD3DWin78RenderManagerSetAdapterPoint(RFDX11RenderManager* m, int clientIndex, bool video, int x, int y) { return EngineSetAdapterPoint(RenderManager(m).Renderer(video, clientIndex), x, y); }

	/// <summary>
	/// Module1 calls this where a new mirroring frame ends the blank screen.
	/// </summary>
	internal static void RFD3DWin78RenderManagerSetMirroringShowBlankScreen(RFDX11RenderManager* m, int clientIndex) {
		EngineRenderer renderer = RenderManager(m).Renderer(false, clientIndex);
		if (renderer != null)
			renderer.Blank = false;
	}

	/// <summary>
	/// Shows the blank screen in a client's mirroring renderer.
	/// </summary>
	internal static void RFD3DWin78RenderManagerShowMirroringBlankScreen(RFDX11RenderManager* m, int clientIndex) {
		EngineRenderer renderer = RenderManager(m).Renderer(false, clientIndex);
		if (renderer != null)
			renderer.Blank = true;
	}

	/// <summary>
	/// Constructs a renderer wrapper in the memory given, which this engine keeps zeroed.
	/// </summary>
	internal static DirectX11RendererWrapper* DirectX11RendererWrapper_ctor(DirectX11RendererWrapper* memory) {
		for (int i = 0; i < sizeof(DirectX11RendererWrapper); i++)
			((byte*)memory)[i] = 0;
		return memory;
	}

	/// <summary>
	/// The wrapper holds nothing to release; its memory stays with whoever allocated it.
	/// </summary>
	internal static void DirectX11RendererWrapper_dtor(DirectX11RendererWrapper* wrapper) {
	}
}
