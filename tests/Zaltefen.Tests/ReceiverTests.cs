/*
 * Tests that run a Receiver against RFEngineSimulator and check what its RFServerWrapper settings
 * produce: the advertisement Browse returns, password and on-screen-code admission, key-value
 * storage, the quick connect code and QR image, licence failure callbacks and network interface
 * priority. Each test disposes its receiver, and some check that stored values outlast disposal
 * and are read back by a new wrapper or receiver.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using RFServerWrapper;
using Zaltefen;

public class ReceiverTests {
	[Fact]
	public void StartsUnderItsNameAndStops() {
		Receiver r = new Receiver("Room 12", "1234");
		Assert.True(r.Callbacks.Has("DidStart"));
		Assert.True(r.Wrapper.GetIsRunning());
		Assert.Equal("Room 12", RFEngineSimulator.Browse().Name);
		r.Dispose();
		Assert.False(r.Wrapper.GetIsRunning());
		// Disposing stops the wrapper and withdraws the advertisement, so Browse then returns
		// null.
		Assert.Null(RFEngineSimulator.Browse());
	}

	[Fact]
	public void SettingsReachTheEngineAndARestartUsesThem() {
		using (Receiver r = new Receiver("Room 12")) {
			RFServerWrapper.RFServerWrapper w = r.Wrapper;
			w.SetPassword("secret");
			w.SetPasswordMode(RFServerWrapperPasswordMode.StringPassword);
			w.SetOptimizeMode(RFServerWrapperOptimizeMode.FourK);
			w.SetDisableAirPlay(true);
			w.SetDisableMiracast(true);
			w.SetEnableReflectorRemoteBroadcast(true);
			w.SetEnableReflectorStudentBroadcast(true);
			w.SetDeviceStartupVisibilityMode(RFServerWrapperDeviceStartupVisibility.Hidden);
			w.SetBaseAudioPort(7100);
			w.usingSystemName = false;
			w.SetBroadcastName("Room 14");
			w.RestartBroadcast();

			RFEngineAdvertisement a = RFEngineSimulator.Browse();
			// Both arrays are compared position by position, so each expected value must stay in
			// the same slot as the advertisement property it checks.
			Assert.Equal(new object[] { "Room 14", true, 2, 7100, false, true, false, true, true, 2 },
				new object[] { a.Name, a.RequiresPassword, a.OptimizeMode, a.BaseAudioPort, a.AirPlay, a.Chromecast, a.Miracast, a.RemoteBroadcast, a.StudentBroadcast, a.StartupVisibility });
			// With a string password set, a wrong password gets -1 and the matching one gets 0.
			Assert.Equal(-1, RFEngineSimulator.ConnectDevice("Pad", RFWinClientDeviceType.DeviceTypeIPad, "p", "wrong"));
			Assert.Equal(0, RFEngineSimulator.ConnectDevice("Pad", RFWinClientDeviceType.DeviceTypeIPad, "p", "secret"));
		}
	}

	[Fact]
	public void OnScreenCodeModeShowsACodeAndAdmitsTheDeviceThatTypesIt() {
		using (Receiver r = new Receiver(before: w => w.SetPasswordMode(RFServerWrapperPasswordMode.KeypadPassword))) {
			Assert.Equal(-1, RFEngineSimulator.ConnectDevice("Pad", RFWinClientDeviceType.DeviceTypeIPad));
			// Single requires exactly one code event, raised by the refused connection above;
			// Substring(17) drops the 17-character "ShowOnScreenCode " prefix to leave the code.
			string code = r.Callbacks.Events.Single(e => e.StartsWith("ShowOnScreenCode ")).Substring(17);
			Assert.Equal(0, RFEngineSimulator.ConnectDevice("Pad", RFWinClientDeviceType.DeviceTypeIPad, null, code));
			Assert.True(r.Callbacks.Has("HideOnScreenCode"));
		}
	}

	[Fact]
	public void KeyValueStoreKeepsSecureAndPlainApartAcrossASetup() {
		using (Receiver r = new Receiver()) {
			// The same key gets different values depending on the third flag, which is passed the
			// same way when reading back to choose the store.
			r.Wrapper.SetValueInKVStore("LoggingLevel", "V", false, false);
			r.Wrapper.SetValueInKVStore("LoggingLevel", "hidden", true, false);
			r.Wrapper.SetValueInKVStore("Deferred", "later", false, true);
			Assert.Equal("V", r.Wrapper.GetValueFromSQKVStore("LoggingLevel", false));
			Assert.Equal("hidden", r.Wrapper.GetValueFromSQKVStore("LoggingLevel", true));
			Assert.Null(r.Wrapper.GetValueFromSQKVStore("Missing", false));
		}
		// This second wrapper is set up after the receiver is disposed, so the values it reads,
		// including the one written with the fourth flag set, must have been kept beyond that
		// receiver.
		RFServerWrapper.RFServerWrapper next = new RFServerWrapper.RFServerWrapper();
		next.SetNativeCallback(new Callbacks());
		next.Setup(false, false);
		Assert.Equal("V", next.GetValueFromSQKVStore("LoggingLevel", false));
		Assert.Equal("hidden", next.GetValueFromSQKVStore("LoggingLevel", true));
		Assert.Equal("later", next.GetValueFromSQKVStore("Deferred", false));
	}

	[Fact]
	public void QuickConnectCodeEncodesTheAddressAndItsQRIsAnImage() {
		using (Receiver r = new Receiver()) {
			byte[] ip = System.Net.IPAddress.Parse(RFEngineSimulator.Browse().Address).GetAddressBytes();
			ulong value = ((ulong)ip[0] << 24) | ((ulong)ip[1] << 16) | ((ulong)ip[2] << 8) | ip[3];
			string code = r.Wrapper.GetQuickConnectCode();
			// Reads the code as base-30 digits, each character's index in the 30-symbol alphabet
			// being its value, so "1A" gives 1*30+10 = 40.
			Assert.Equal(value, code.Aggregate(0UL, (v, c) => v * 30 + (ulong)"0123456789ABCDEFGHJKMNPRTVWXYZ".IndexOf(c)));

			byte[] pixels = null;
			int width = 0, height = 0;
			r.Wrapper.GetQuickConnectQRPixels(ref pixels, ref width, ref height);
			Assert.Equal(width, height);
			// The image is square with four bytes per pixel, and holding both 0 and 255 shows it
			// is neither blank nor uniform.
			Assert.Equal(width * height * 4, pixels.Length);
			Assert.Contains((byte)0, pixels);
			Assert.Contains((byte)255, pixels);
		}
	}

	[Fact]
	public void TheLicenceServiceRefusesEveryKey() {
		using (Receiver r = new Receiver()) {
			Assert.False(r.Wrapper.ValidateLicenseKey("AAAAAA-BBBBBB-CCCCCC-DDDDDD-EEEEEE-FFFFFF"));
			SQLicenseValidation validation = new SQLicenseValidation(r.Callbacks);
			validation.PhoneHome("AAAAAA-BBBBBB", AppVersion: "1.0.0.0");
			validation.ValidateBL("AAAAAA-BBBBBB", AppVersion: "1.0.0.0");
			Assert.True(r.Callbacks.Has("PhoneHomeDidFail"));
			Assert.True(r.Callbacks.Has("ValidateDidFail"));
			// Both licence calls must report only failures; no event containing "Succeed" may
			// appear.
			Assert.DoesNotContain(r.Callbacks.Events, e => e.Contains("Succeed"));
		}
	}

	[Fact]
	public void NetworkInterfacesAreTheMachinesAndTheEnginesChoicesSurviveARestart() {
		List<RFWinNetworkInterface> interfaces;
		using (Receiver r = new Receiver()) {
			interfaces = r.Wrapper.GetNetworkInterfaces();
			// Sorting both id lists makes the check ignore order; loopback interfaces are excluded
			// from the expected list.
			Assert.Equal(NetworkInterface.GetAllNetworkInterfaces().Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback).Select(n => n.Id).OrderBy(i => i), interfaces.Select(n => n.Id).OrderBy(i => i));
			r.Wrapper.SetNetworkInterfaces(null, interfaces.Take(1).ToList());
			Assert.True(r.Callbacks.Has("UpdatedNetworkList"));
			// FirstOrDefault keeps this working on a machine with no interfaces, where All passes
			// on an empty list.
			Assert.All(r.Wrapper.GetNetworkInterfaces(), n => Assert.Equal(n.Id == interfaces.FirstOrDefault()?.Id, n.IsPriority));
			r.Wrapper.ClassHubSetHideIntroWindow(true);
		}
		using (Receiver r = new Receiver()) {
			// A new receiver must still see the first interface as priority and the intro window
			// flag as set.
			Assert.All(r.Wrapper.GetNetworkInterfaces(), n => Assert.Equal(n.Id == interfaces.FirstOrDefault()?.Id, n.IsPriority));
			Assert.True(r.Wrapper.ClassHubGetHideIntroWindow());
			// Clears both settings so later runs start from the defaults.
			r.Wrapper.SetNetworkInterfaces(null, null);
			r.Wrapper.ClassHubSetHideIntroWindow(false);
		}
	}
}
