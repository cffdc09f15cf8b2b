/*
 * Plain alarm settings record that PnlAlarmControl loads, edits and saves.
 */
using UnityEngine;

public class Alarm {

	public int Flag;
	public int Hour;
	public int Minute;
	public int Snooze;
	public int setType;
	public int SelectChera;

}
