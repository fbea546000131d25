// Stand-in for the game's native plugin NativeBridge (the device: alerts, local notifications, music focus), not on this machine.
// Alerts are printed; the player answers the open one with Answer(text).
using System;
using UnityEngine;

public static class NativeBridge
{
	static string _alertObject, _alertMethod;

	/// The open alert as printed, null when none is open
	public static string openAlert { get; private set; }

	/// The object and method told when the device's music starts or stops (pause, resume, loss)
	public static string musicCallbackObject { get; private set; }
	public static string musicCallbackMethod { get; private set; }

	/// Opens an alert; the answer (the index of the button pressed, or the typed text) is sent to methodName on the object named objectName
	public static void ShowAlert(string title, string message, string button0, string button1, string button2, string objectName, string methodName, bool noTextField, int keyboardType, int maxLength)
	{
		string buttons = "";
		string[] labels = { button0, button1, button2 };
		for(int i = 0; i < labels.Length; i++)
			if(!string.IsNullOrEmpty(labels[i]))
				buttons += " [" + i + "] " + labels[i];
		openAlert = "ALERT " + title + (string.IsNullOrEmpty(message) ? "" : ": " + message) + " |" + buttons + (noTextField ? "" : " | text (up to " + maxLength + " characters)");
		_alertObject = objectName;
		_alertMethod = methodName;
		Debug.Log(openAlert);
	}

	/// The user answers the open alert
	public static void Answer(string text)
	{
		if(openAlert == null)
		{
			Debug.Log("No alert is open");
			return;
		}
		GameObject target = GameObject.Find(_alertObject);
		string method = _alertMethod;
		openAlert = _alertObject = _alertMethod = null;
		if(target != null)
			target.SendMessage(method, text, SendMessageOptions.DontRequireReceiver);
	}

	public static void ScheduleNotification(string message, long delayTicks)
	{
		Debug.Log("NOTIFICATION in " + TimeSpan.FromTicks(delayTicks) + ": " + message);
	}

	public static void ClearNotifications()
	{
		Debug.Log("NOTIFICATIONS cleared");
	}

	public static void RegisterDeviceMusicEventCallback(string objectName, string methodName)
	{
		musicCallbackObject = objectName;
		musicCallbackMethod = methodName;
	}

	/// No other player uses the sound on this machine: the focus is always the game's
	public static void SetAudioFocus(bool requireAudio)
	{
	}

	public static bool IsDeviceMusicPlaying()
	{
		return false;
	}
}

/// Stand-in for the AirDrop plugin (iOS): AirDrop is not available on this device.
public static class AirDropManager
{
	public static bool IsAirDropAvailable()
	{
		return false;
	}

	public static void AirDropShare(string fileName, string extension, string title, string typeIdentifier)
	{
		Debug.Log("AirDrop is not available: " + fileName + "." + extension + " not shared");
	}
}
