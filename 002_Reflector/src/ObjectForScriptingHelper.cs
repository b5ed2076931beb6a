namespace Reflector
{
	// <summary>
	// Exposed to the web app in the web window so it can send commands to the launcher.
	// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
	public class ObjectForScriptingHelper
	{
		private WebWindow WebWindowInstance;

		public ObjectForScriptingHelper(WebWindow webWindow)
		{
			WebWindowInstance = webWindow;
		}
		
		/// <summary>
		/// Called from the page as window.external.runCommand(hash, json), with hash and json as
		/// the page sends them.
		/// </summary>
		public void runCommand(string hash, string json)
		{
			Zaltefen.Logger.V("[CH] Received command: " + json);
			WebWindowInstance.ReceiveJson(hash, json);
		}
	}
}
