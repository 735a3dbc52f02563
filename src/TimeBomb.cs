/*
 * Runs in edit mode too. It stores 1 under the PlayerPrefs key "TimeBomb" when BombActivated and
 * more than timebombLength days have passed since the set date, otherwise 0.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class TimeBomb : MonoBehaviour
{
    public int timebombLength;
    public bool BombActivated;
    public int ayear = 2015, amonth = 07, aday = 03;

    private void Awake()
    {
        DateTime thedate = new DateTime(ayear, amonth, aday);
        if (DateTime.Now.Subtract(thedate).TotalDays > timebombLength && BombActivated)
        {
            PlayerPrefs.SetInt("TimeBomb", 1);
        }
        else
        {
            PlayerPrefs.SetInt("TimeBomb", 0);
        }
    }
}
