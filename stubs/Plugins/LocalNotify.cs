// Stand-in for the native local notification and alarm sound plug-in's LocalNotify (no device here): it records the pushes it is asked to schedule and the sound playing now. Nothing rings.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalNotify : MonoBehaviour
{
	/// <summary>One scheduled local push.</summary>
	public class Push
	{
		public DateTime time;
		public string soundPath;
		public string title;
		public string body;
	}

	/// <summary>Pushes scheduled and not cancelled, in order.</summary>
	public readonly List<Push> ScheduledPushes = new List<Push>();
	/// <summary>The sound playing now; null when stopped.</summary>
	public string PlayingSound { get; private set; }

	public void Init()
	{
	}

	public void addLocalPush(DateTime time, string soundPath, string title, string body)
	{
		ScheduledPushes.Add(new Push { time = time, soundPath = soundPath, title = title, body = body });
	}

	public void cancelALlLocalPush()
	{
		ScheduledPushes.Clear();
	}

	public void play(string soundPath)
	{
		PlayingSound = soundPath;
	}

	public void stop()
	{
		PlayingSound = null;
	}
}
