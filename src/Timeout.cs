/*
 * Measures elapsed UTC time from construction; HasTimeout turns true once strictly more than
 * TIME_OUT_SEC seconds have passed, for example at 10.5 against 10.
 */
using UnityEngine;
using System;

public class Timeout
{
	const int TIME_OUT = 60;

	int TIME_OUT_SEC = 10;
	float t_;
	DateTime timeMark;

	public Timeout (int TIME_OUT_SEC = 10)
	{
		timeMark = DateTime.UtcNow;
		this.TIME_OUT_SEC = TIME_OUT_SEC;
        t_ = 0.0f;
	}

	public bool HasTimeout ()
	{
		return ((DateTime.UtcNow - timeMark).TotalSeconds > TIME_OUT_SEC);
	}
}
