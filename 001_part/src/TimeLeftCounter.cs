/*
 * Counts down to an end time given as a string. SetCountTime stores it with the offset between the
 * device clock and a supplied current time. Update recomputes the days, hours, minutes and seconds
 * left each frame, and the getters return them as two-digit strings, 99 before the first call.
 */
using UnityEngine;
using System;

public class TimeLeftCounter : MonoBehaviour
{
    private string endTime;
    private System.TimeSpan correctionTime;

    private System.TimeSpan calcTime;
    int day = 99;
	int hour = 99;
	int minute = 99;
	int second = 99;

    bool count_flg = false;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (endTime != null )
        {
            DateTime end = System.DateTime.Parse(endTime);
            DateTime now = System.DateTime.Now;

            // Adding correctionTime measures from the supplied clock: if the device runs five
            // minutes ahead, correctionTime is +5 minutes and cancels that lead.
            calcTime = end - now + correctionTime;

            day = calcTime.Days;
            hour = calcTime.Hours;
            minute = calcTime.Minutes;
            second = calcTime.Seconds;

            if (second < 0 || minute < 0 || hour < 0)
            {
                count_flg = false;
            }
            else
            {
                count_flg = true;
            }
        }
    }

    public void SetCountTime(string now_time, string end_time)
    {
        endTime = end_time;
        endTime.ToString().Replace("-", "/");

        correctionTime = System.DateTime.Now - System.DateTime.Parse(now_time);

        // Runs the calculation at once so the getters hold real values before the next frame.
        Update();
    }

	public string GetDay()
	{
		return day.ToString("D2");
	}

	public string GetHour()
	{
		return hour.ToString("D2");
	}

	public string GetMinute()
	{
        return minute.ToString("D2");
	}

	public string GetSecond()
	{
        return second.ToString("D2");
	}

    public bool GetCountFlg()
    {
        return count_flg;
    }
}
