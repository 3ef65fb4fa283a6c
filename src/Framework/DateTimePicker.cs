/*
 * Drives three DateTimeUnit wheels for year, month and day and keeps the chosen date in the public
 * fields. Awake gives the wheels their curves and change handlers before initialising them. Every
 * year or month change narrows the day wheel to that month's length, so the day wheel settles on a
 * day that exists.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace Framework
{
    public class DateTimePicker : MonoBehaviour
    {
        public DateTimeUnit unitYear;
        public DateTimeUnit unitMonth;
        public DateTimeUnit unitDay;
        public AnimationCurve scaleCurve;
        public AnimationCurve colorCurve;
        public int year;
        public int month;
        public int day;

        public static DateTimePicker Get(Transform transform)
        {
            DateTimePicker picker = transform.GetComponent<DateTimePicker>();
            if (picker == null)
                picker = transform.gameObject.AddComponent<DateTimePicker>();
            return picker;
        }

        private void Awake()
        {
            unitYear.scaleCurve = scaleCurve;
            unitYear.colorCurve = colorCurve;
            unitYear.eventValueChenged += OnYearChanged;

            unitMonth.scaleCurve = scaleCurve;
            unitMonth.colorCurve = colorCurve;
            unitMonth.eventValueChenged += OnMonthChanged;

            unitDay.scaleCurve = scaleCurve;
            unitDay.colorCurve = colorCurve;
            unitDay.eventValueChenged += OnDayChanged;

            unitYear.Init();
            unitMonth.Init();
            unitDay.Init();
        }

        /// <summary>
        /// DateTime.DaysInMonth throws for a month outside 1 to 12 or a year outside 1 to 9999. The
        /// day range is set before the day value so the re-centering inside ResetCurrentValue
        /// checks against the new month.
        /// </summary>
        public void SetDate(int year, int month, int day)
        {
            this.year = year;
            this.month = month;
            this.day = day;
            var maxDay = DateTime.DaysInMonth(year, month);
            unitYear.ResetCurrentValue(year);
            unitMonth.ResetCurrentValue(month);
            unitDay.SetLimitRange(1, maxDay);
            unitDay.ResetCurrentValue(day);
        }

        private void OnYearChanged(int year)
        {
            this.year = year;
            var maxDay = DateTime.DaysInMonth(year, month);
            unitDay.SetLimitRange(1, maxDay);
            unitDay.ResetCurrentValue(day);
        }
        /// <summary>
        /// Example: day 31 and a switch to April give the range 1 to 30; re-centering lands on 30,
        /// and the day wheel then reports 30 through OnDayChanged.
        /// </summary>
        private void OnMonthChanged(int month)
        {
            this.month = month;
            var maxDay = DateTime.DaysInMonth(year, month);
            unitDay.SetLimitRange(1, maxDay);
            unitDay.ResetCurrentValue(day);
        }
        private void OnDayChanged(int day)
        {
            this.day = day;
        }
    }
}
