using UnityEngine;
using System;
using Mindscape.Raygun4Unity;
using System.Collections.Generic;

public class StationEngineCrashlytics : AbstractStationEngineComponent {

	private int logErrorCounter;
	private List<string> sendedStackTraces;
	private RaygunClient client;

	string userID;

	void Awake() {
		logErrorCounter = 0;
		sendedStackTraces = new List<string>();

		userID = SystemInfo.deviceUniqueIdentifier;
		client = new RaygunClient("YOUR_RAYGUN_API_KEY");
		client.ApplicationVersion = Application.version;
		client.UserInfo = new Mindscape.Raygun4Unity.Messages.RaygunIdentifierMessage(userID) {
			IsAnonymous = true
		};
	}

	void Start() {
		Application.logMessageReceived += HandleException;
	}

	private void HandleException(string message, string stackTrace, LogType type) {

		//EXCEPTION = 4
		//ERROR = 0
		//WARNING = 2

		//Only sends warnings and errors, no debug or info purposes
		if (type == LogType.Exception || type == LogType.Error || type == LogType.Warning) {

			// Fix GPGS message warning and error parsing
			if (type == LogType.Warning) {
				if (message.IndexOf("improper JSON formatting:") > -1) {
					return;
				}

				if (message.IndexOf("!!! [Play Games Plugin DLL]") > -1) {
					int index = message.IndexOf("WARNING");
					message = "[Play Games Plugin DLL] " + message.Substring(index, message.Length - index);
				} else if (message.IndexOf("*** [Play Games Plugin DLL]") > -1) {
					int index = message.IndexOf("ERROR");
					message = "[Play Games Plugin DLL] " + message.Substring(index, message.Length - index);
				}
			}

			bool isAlreadySended = sendedStackTraces.Contains(stackTrace);

			if (isAlreadySended == false) {
				//Tags
				string typeString = type.ToString();
				string error_count = "ErrorCount_" + IncreaseLogCounter(type);
				string platform = "Unknown";
#if UNITY_ANDROID
			platform = "Android"; 
#endif
				List<string> tagList = new List<string> { typeString, platform };

				//Custom Data
				Dictionary<string, string> customData = new Dictionary<string, string>();

				//Send Data
				client.Send(message, stackTrace, tagList, customData);
				sendedStackTraces.Add(stackTrace);
			}
		}
	}

	private int IncreaseLogCounter(LogType type) {
		int currentCounter = logErrorCounter;
		if (type != LogType.Warning) {
			logErrorCounter++;
		}

		return currentCounter;
	}
}
