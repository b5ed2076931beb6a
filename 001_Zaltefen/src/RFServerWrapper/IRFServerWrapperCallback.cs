/*
 * Declares the events the wrapper raises to the program, one method per event, all of which an
 * implementing class must supply. Most identify a device either by the RFWinClientConnection the
 * wrapper keeps for it or by a client index, which is that connection's Index, while remotes are
 * identified by an integer id. Only the skin-theme request hands data back, through its ref
 * parameters.
 */
using System;

namespace RFServerWrapper {
	/// <summary>
	/// What the wrapper raises to the program. The native engine's callbacks reach these through
	/// the Module1 callback functions, which the wrapper registers in Setup.
	/// </summary>
	public interface IRFServerWrapperCallback {
		void RFServerWrapperEnableFullscreen();
		void RFServerWrapperDisableFullscreen();
		void RFServerWrapperShowQuickConnect();
		void RFServerWrapperHideQuickConnect();
		void RFServerWrapperClientDidChangeStreamingState(Int32 clientIndex, Int32 state);
		void RFServerWrapperAudioHasSongInfo(Int32 clientIndex, String artist, String album, String trackName);
		void RFServerWrapperClientDidConnect(RFWinClientConnection clientConnection);
		/// <summary>
		/// Only the index arrives, not the connection, so an implementer that keeps its own
		/// connection objects must find the one whose Index matches.
		/// </summary>
		void RFServerWrapperClientDidDisconnect(Int32 clientIndex);
		void RFServerWrapperClientWantsVisibilityPermission(RFWinClientConnection clientConnection);
		void RFServerWrapperDidStart();
		void RFServerWrapperShowOnScreenCode(String code);
		void RFServerWrapperUpdatedNetworkList();
		void RFServerWrapperHideOnScreenCode();
		void RFServerWrapperMirroringDidSetClientFrame(RFWinClientConnection clientConnection);
		void RFServerWrapperHasMirroringPixelBuffer(Int32 clientIndex, Boolean hasPixelBuffer);
		/// <summary>
		/// Both arguments come from the two-member recorder state, so previous Stopped with next
		/// Started marks a recording beginning.
		/// </summary>
		void RFServerWrapperRecorderChangedState(RFServerWrapperRecorderState previousState, RFServerWrapperRecorderState nextState);
		void RFServerWrapperRecorderHasFile(String path, String extension);
		/// <summary>
		/// The share done is written divided by total, so 50 and 200 give a quarter; when total is
		/// zero no share can be formed.
		/// </summary>
		void RFServerWrapperRecorderProgress(UInt64 written, UInt64 total);
		/// <summary>
		/// The implementer returns the skin by assigning these ref parameters, and the caller reads
		/// them afterwards; any it leaves untouched keep the values the caller passed in.
		/// </summary>
		void RFServerWrapperRecorderNeedsSkinTheme(String skinName, ref Byte[] skinData, ref Int32 skinDataSize, ref Int32 skinWidth, ref Int32 skinHeight);
		void RFServerWrapperRemoteAuthorization(String remoteName, Int32 remoteId);
		void RFServerWrapperRemoteUpdateClientName(RFWinClientConnection clientConnection);
		void RFServerWrapperRemoteUpdateVisibility(RFWinClientConnection clientConnection);
		void RFServerWrapperRemoteUpdateEmphasize(RFWinClientConnection clientConnection);
		void RFServerWrapperRemoteUpdateScale(RFWinClientConnection clientConnection);
		void RFServerWrapperRemoteUpdateOrientation(RFWinClientConnection clientConnection);
		void RFServerWrapperRemoteUpdateStartupVisibility(RFWinClientConnection clientConnection);
		void RFServerWrapperRemoteUpdateFrame(RFWinClientConnection clientConnection);
		void RFServerWrapperRemoteUpdateRecording(RFWinClientConnection clientConnection);
		void RFServerWrapperRemoteDidConnect(String remoteName, Int32 remoteId);
		/// <summary>
		/// Only the id arrives, so it is matched against the id given earlier by RemoteDidConnect.
		/// </summary>
		void RFServerWrapperRemoteDidDisconnect(Int32 remoteId);
		void RFServerWrapperVideoDidChangeState(Int32 clientIndex, Int32 state);
		void RFServerWrapperVideoDidStop(Int32 clientIndex);
		void RFServerWrapperVideoDidSeek(Int32 clientIndex, Double position);
		void RFServerWrapperVideoDidSetClientFrame(RFWinClientConnection clientConnection);
		void RFServerWrapperHasVideoPixelBuffer(Int32 clientIndex, Boolean hasPixelBuffer);
		void RFServerWrapperVideoProgress(Int32 clientIndex, Double duration, Double position, Double audioLoaded, Double videoLoaded);
		void RFServerWrapperHasVoiceRating(Int32 rating);
		void RFServerWrapperAudioInputDeviceUpdated();
		void RFServerWrapperSystemDeviceStateChanged();
		void RFServerWrapperRefreshVideoBackBuffer(Int32 clientIndex);
		void RFServerWrapperRefreshMirroringBackBuffer(Int32 clientIndex);
		void RFServerWrapperRendererHasRendered(Int32 clientIndex);
		void RFServerWrapperDisplayCaptureToggled(Boolean enabled);
	}
}
