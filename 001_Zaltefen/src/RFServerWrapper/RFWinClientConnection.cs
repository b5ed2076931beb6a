using System;
using static Module1;

namespace RFServerWrapper {
	/// <summary>
	/// One connected device as the wrapper keeps it. The Module1 callbacks create it the first
	/// time they see a client index and update it from then on.
	/// </summary>
	public class RFWinClientConnection {
		private unsafe _RFServer* server;

		public Int32 Index { get; set; }
		/// <summary>
		/// The device's own id. It is null while the device has not sent one.
		/// </summary>
		public String Id { get; set; }
		public String Name { get; set; }
		public RFWinClientDeviceType DeviceType { get; set; }
		public RFWinClientDeviceType OldDeviceType { get; set; }
		public UInt64 ValidFrames { get; set; }
		public Int32 Width { get; set; }
		public Int32 Height { get; set; }
		public Int32 InitialWidth { get; set; }
		public Int32 InitialHeight { get; set; }
		public Int32 XInset { get; set; }
		public Int32 YInset { get; set; }
		public Int32 Rotation { get; set; }
		public Int32 ForcedRotation { get; set; }
		public Int32 Orientation { get; set; }
		public Int32 InitialOrientation { get; set; }
		public Int32 ForcedOrientation { get; set; }
		public Int32 CurrentlyStreaming { get; set; }
		public Boolean IsAudioSetup { get; set; }
		public Boolean IsMirroringSetup { get; set; }
		public Boolean IsVideoSetup { get; set; }
		public Boolean MirroringHasPixelBuffer { get; set; }
		public Boolean VideoHasPixelBuffer { get; set; }
		public unsafe HWND__* MirroringHwnd { get; set; }
		public unsafe HWND__* VideoHwnd { get; set; }
		public String DeviceFrameString { get; set; }
		public Boolean IsVisible { get; set; }
		public Boolean IsEmphasized { get; set; }
		public Int32 ScaleMode { get; set; }
		public Int32 ClientDeviceStartupVisibility { get; set; }
		public Boolean WantsToBeRecording { get; set; }

		/// <summary>
		/// Takes the index, id, name and device type that the server reports for the client.
		/// </summary>
		public unsafe RFWinClientConnection(_RFServer* server, Int32 clientIndex) {
			this.server = server;
			Index = clientIndex;
			Name = ConvertSqStringToManaged(RFServerGetDeviceName(server, clientIndex));
			DeviceType = (RFWinClientDeviceType)RFServerGetDeviceType(server, clientIndex);
			OldDeviceType = DeviceType;
			ValidFrames = RFServerGetValidDeviceTypes(server, clientIndex);
			UpdateClientId();
		}

		/// <summary>
		/// Asks the server again for the device's id, which an older client may send late.
		/// </summary>
		public unsafe void UpdateClientId() {
			Id = ConvertSqStringToManaged(RFServerGetDeviceId(server, Index));
		}
	}

	/// <summary>
	/// A paired remote, read from the dictionary the server keeps for it.
	/// </summary>
	public class RFRemoteDevice {
		public Int32 Id { get; set; }
		public String Name { get; set; }

		public unsafe RFRemoteDevice(_SQDictionary* dictionary) {
			Id = Int32.Parse(ConvertSqStringToManaged((_SQString*)SQDictionaryObjectForKey(dictionary, CreateSqStringFromManaged("id"))));
			Name = ConvertSqStringToManaged((_SQString*)SQDictionaryObjectForKey(dictionary, CreateSqStringFromManaged("name")));
		}
	}
}
