/*
 * Runs one scrolling wheel of numbers for a year, month or day, built from recycled Text cells.
 * Init clones the first child into enough cells to fill twice the object's height, split into a
 * bottom list that starts at the centered cell and a top list above it, with values growing
 * downward. Dragging moves every cell, re-links cells that cross the center and moves cells
 * leaving one end to the other end with the next number. After a drag or ResetCurrentValue the
 * wheel snaps the nearest allowed value to y 0 and fires eventValueChenged if the centered value
 * changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

namespace Framework
{
    public class DateTimeUnit : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private const int MinYear = 1;
        private const int MaxYear = 9999;
        private const int MinMonth = 1;
        private const int MaxMonth = 12;
        private const int MinDay = 1;
        private const int MaxDay = 31;
        private const float AutoMoveDuration = 0.1f;

        public event Action<int> eventValueChenged;

        public ItemType itemType;
        public float spacing;
        public string desc;
        private AnimationCurve _scaleCurve;
        private AnimationCurve _colorCurve;
        /// <summary>
        /// A value of -1 means no bound on that side; DateTimePicker sets a range only on the day
        /// wheel.
        /// </summary>
        private int _limitMinValue = -1;
        private int _limitMaxValue = -1;

        private Text _txtPreset;
        private Color _txtColor;

        private float _containerHeight;     // 容器的高度
        private float _gridHeight;          // 每格的高度
        private float _gridHalfHeight;

        /// <summary>
        /// _linkedBottom.First is the cell treated as centered, and that list runs downward;
        /// _linkedTop runs from the highest cell at First to the cell just above the center at
        /// Last, so the two neighbouring ends hold adjacent values.
        /// </summary>
        private LinkedList<DateTimeGrid> _linkedTop;
        private LinkedList<DateTimeGrid> _linkedBottom;

        /// <summary>
        /// Half the distance between two cell positions; ScrollGrids moves a cell above this y into
        /// the top list and one below it into the bottom list.
        /// </summary>
        private float _centerThreholdY;
        private float _containerHalfHeight;

        private Tweener _tweener;
        private int _currentValue;
        public int currentValue
        {
            get { return _currentValue; }
        }

        public AnimationCurve scaleCurve
        {
            set { _scaleCurve = value; }
        }
        public AnimationCurve colorCurve
        {
            set { _colorCurve = value; }
        }

        // 初始化
        public void Init()
        {
            // The container spans twice the object's height, so _containerHalfHeight equals that
            // height; cells reach the colour curve's zero end at that distance from the center and
            // are recycled once they pass it.
            _containerHeight = (transform as RectTransform).sizeDelta.y * 2;
            _containerHalfHeight = _containerHeight * 0.5f;

            // 初始化格子
            _txtPreset = transform.GetChild(0).GetComponent<Text>();
            _txtColor = _txtPreset.color;
            var txtPresetGameObject = _txtPreset.gameObject;
            _gridHeight = _txtPreset.rectTransform.sizeDelta.y;
            _gridHalfHeight = _gridHeight * 0.5f;

            // Worked example: height 100 and cell height 40 give a 200 container, 5 cells to fill
            // it plus 2 spares, so 7 cells, with 3 above the center and 4 from the center down.
            var gridCount = Mathf.CeilToInt(_containerHeight / _gridHeight) + 2;
            var halfCount = Mathf.FloorToInt(gridCount * 0.5f);
            _linkedTop = new LinkedList<DateTimeGrid>();
            _linkedBottom = new LinkedList<DateTimeGrid>();
            for (int i = halfCount; i < gridCount; ++i)
            {
                var txt = GameObject.Instantiate(txtPresetGameObject).GetComponent<Text>();
                txt.transform.SetParent(transform, false);

                var anchoredPos = txt.rectTransform.anchoredPosition;
                // Bottom cells sit at 0, -pitch, -2*pitch and so on, where pitch is cell height
                // plus spacing; every cell holds 0 until ResetCurrentValue fills it.
                anchoredPos.y = -(i - halfCount) * (_gridHeight + spacing);
                txt.rectTransform.anchoredPosition = anchoredPos;

                // GetTextColor evaluates _colorCurve, so the curves must be set before Init, as
                // DateTimePicker.Awake does.
                txt.color = GetTextColor(anchoredPos.y);
                _linkedBottom.AddLast(new DateTimeGrid(desc, txt, 0));
            }
            for (int i = 0; i < halfCount; ++i)
            {
                var txt = GameObject.Instantiate(txtPresetGameObject).GetComponent<Text>();
                txt.transform.SetParent(transform, false);

                var anchoredPos = txt.rectTransform.anchoredPosition;
                anchoredPos.y = (i + 1) * (_gridHeight + spacing);
                txt.rectTransform.anchoredPosition = anchoredPos;

                txt.color = GetTextColor(anchoredPos.y);
                // AddFirst puts each higher cell in front, leaving the cell just above the center
                // at _linkedTop.Last.
                _linkedTop.AddFirst(new DateTimeGrid(desc, txt, 0));
            }
            _centerThreholdY = (_gridHeight + spacing) * 0.5f;
            txtPresetGameObject.SetActive(false);
        }

        // 设置初始值
        public void ResetCurrentValue(int value)
        {
            // Filling moves no cell: values go to the current positions, growing downward from the
            // center, and the snap tween afterwards removes any leftover offset.
            _currentValue = value;

            var tmpValue = value;
            var node = _linkedBottom.First;
            while (node != null)
            {
                node.Value.value = GetFormatValue(tmpValue);
                ++tmpValue;
                node = node.Next;
            }
            // Example: a month wheel at 1 gets 12, 11, 10 above the center by wrapping, while a
            // year wheel at 1 gets -1 there, shown blank.
            tmpValue = value - 1;
            node = _linkedTop.Last;
            while (node != null)
            {
                node.Value.value = GetFormatValue(tmpValue);
                --tmpValue;
                node = node.Previous;
            }
            // The range check runs before the snap so the tween heads for an allowed value.
            AutoSetCenterInLimit();
            AutoScrollToCenter();
        }

        public void SetLimitRange(int limitMinValue, int limitMaxValue)
        {
            _limitMinValue = limitMinValue;
            _limitMaxValue = limitMaxValue;
        }

        // 拖拽响应
        public void OnBeginDrag(PointerEventData eventData)
        {
            // A running snap is killed so it stops moving cells while the finger drags them.
            StopAutoScroll();
        }
        public void OnDrag(PointerEventData eventData)
        {
            ScrollGrids(eventData.delta);
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            AutoSetCenterInLimit();
            AutoScrollToCenter();
        }

        /// <summary>
        /// 滚动
        /// </summary>
        /// <param name="delta"></param>
        private void ScrollGrids(Vector2 delta)
        {
            var centerY = _linkedBottom.First.Value.text.rectTransform.anchoredPosition.y;
            // Stops moving once the centered cell is more than half the container beyond the
            // middle in the drag's direction; this caps the drag at a blank end of the year wheel,
            // where the re-linking below is held back.
            if (delta.y > 0 && centerY > _containerHalfHeight || delta.y < 0 && centerY < -_containerHalfHeight) return;

            var node = _linkedBottom.First;
            while (node != null)
            {
                var txt = node.Value.text;
                var anchoredPos = txt.rectTransform.anchoredPosition;
                anchoredPos.y += delta.y;
                txt.rectTransform.anchoredPosition = anchoredPos;
                txt.color = GetTextColor(anchoredPos.y);
                node = node.Next;
            }
            node = _linkedTop.First;
            while (node != null)
            {
                var txt = node.Value.text;
                var anchoredPos = txt.rectTransform.anchoredPosition;
                anchoredPos.y += delta.y;
                txt.rectTransform.anchoredPosition = anchoredPos;
                txt.color = GetTextColor(anchoredPos.y);
                node = node.Next;
            }

            // Positive delta.y moves cells up: cells passing the threshold join the top list, then
            // top cells whose lower edge leaves the container go one pitch below the last bottom
            // cell with the next higher value.
            if (delta.y > 0)
            {
                // 从上往下滑动
                node = _linkedBottom.First;
                // Nothing is re-linked when the cell below the center is blank (-1), so a blank
                // cell is not pulled into the center in this direction.
                if (node.Next.Value.IsValid())
                {
                    while (node != null)
                    {
                        var txt = node.Value.text;
                        if (txt.rectTransform.anchoredPosition.y > _centerThreholdY)
                        {
                            _linkedBottom.RemoveFirst();
                            _linkedTop.AddLast(node);
                            node = _linkedBottom.First;
                        }
                        else break;
                    }
                    node = _linkedTop.First;
                    while (node != null)
                    {
                        var txt = node.Value.text;
                        var anchoredPos = txt.rectTransform.anchoredPosition;
                        if (anchoredPos.y - _gridHalfHeight > _containerHalfHeight)
                        {
                            anchoredPos.y = _linkedBottom.Last.Value.text.rectTransform.anchoredPosition.y - (_gridHeight + spacing);
                            txt.rectTransform.anchoredPosition = anchoredPos;

                            var value = _linkedBottom.Last.Value.value;
                            // Example: a last bottom value of 12 on a month wheel gives 13, which
                            // GetFormatValue wraps to 1.
                            node.Value.value = GetFormatValue(value + 1);
                            _linkedTop.RemoveFirst();
                            _linkedBottom.AddLast(node);

                            node = _linkedTop.First;
                        }
                        else break;
                    }
                }
            }
            else
            {
                // 从下往上
                if (_linkedTop.Last.Value.IsValid())
                {
                    // Mirror case, also taken when delta.y is 0: bottom cells whose upper edge
                    // drops below the container go one pitch above the top with the next lower
                    // value, then cells falling under the threshold join the bottom list.
                    node = _linkedBottom.Last;
                    while (node != null)
                    {
                        var txt = node.Value.text;
                        var anchoredPos = txt.rectTransform.anchoredPosition;
                        if (anchoredPos.y + _gridHalfHeight < -_containerHalfHeight)
                        {
                            anchoredPos.y = _linkedTop.First.Value.text.rectTransform.anchoredPosition.y + (_gridHeight + spacing);
                            txt.rectTransform.anchoredPosition = anchoredPos;

                            var value = _linkedTop.First.Value.value;
                            // Example: a top value of 1 on a day wheel gives 0, which wraps to 31.
                            node.Value.value = GetFormatValue(value - 1);
                            _linkedBottom.RemoveLast();
                            _linkedTop.AddFirst(node);

                            node = _linkedBottom.Last;
                        }
                        else break;
                    }
                    node = _linkedTop.Last;
                    while (node != null)
                    {
                        var txt = node.Value.text;
                        if (txt.rectTransform.anchoredPosition.y < _centerThreholdY)
                        {
                            _linkedTop.RemoveLast();
                            _linkedBottom.AddFirst(node);
                            node = _linkedTop.Last;
                        }
                        else break;
                    }
                }
            }
        }

        /// <summary>
        /// 手动滚到中间
        /// </summary>
        private void AutoScrollToCenter()
        {
            StopAutoScroll();
            
            var from = 0f;
            // The tween target is the offset that brings the centered cell back to y 0; a cell
            // resting at 12 gives -12.
            var y = -_linkedBottom.First.Value.text.rectTransform.anchoredPosition.y;
            if (y > float.Epsilon || y < -float.Epsilon)
            {
                // The tween drives a float from 0 toward y, and each update scrolls by the step
                // since the last one, so the steps add up to y over 0.1 seconds; the getter and
                // setter closures share from.
                _tweener = DOTween.To(()=> from, newValue =>
                {
                    var delta = Global.Vec2; delta.x = 0; delta.y = newValue - from;
                    from = newValue;
                    ScrollGrids(delta);
                }, y, AutoMoveDuration);
                // OnAutoScrollEnd runs on completion; StopAutoScroll kills without completing, so
                // a drag that interrupts the snap leaves the value check to its own end.
                _tweener.OnComplete(OnAutoScrollEnd);
            }
            else OnAutoScrollEnd();
        }

        /// <summary>
        /// 手动滚到中间结束-计算值
        /// </summary>
        private void OnAutoScrollEnd()
        {
            _tweener = null;
            var value = _linkedBottom.First.Value.value;
            // The event fires once the center rests at y 0 (after the snap tween, if one ran), and
            // only when the value actually changed.
            if (value != _currentValue)
            {
                _currentValue = value;
                if (eventValueChenged != null) eventValueChenged(_currentValue);
            }
        }

        /// <summary>
        /// 停止滚到中间
        /// </summary>
        private void StopAutoScroll()
        {
            if (_tweener != null)
            {
                _tweener.Kill();
                _tweener = null;
            }
        }

        /// <summary>
        /// 拖拽结束-设置合法值
        /// </summary>
        private void AutoSetCenterInLimit()
        {
            // Re-centers without moving anything. It first walks upward to the nearest allowed
            // value, then downward when none is found above, for example from day 31 down to 30
            // when the limit is 30. The snap tween does the visible move. The walks leave a cell
            // above the center and one below it, which the tween's scrolling needs; when no cell
            // between them is allowed, the cells are given values again from the nearest limit.
            var value = _linkedBottom.First.Value.value;
            if(!IsValueInLimit(value))
            {
                bool hasChanged = false;
                var node = _linkedTop.Last;
                while(node.Previous != null)
                {
                    var tmpNode = node;
                    node = node.Previous;

                    _linkedTop.RemoveLast();
                    _linkedBottom.AddFirst(tmpNode);
                    if(IsValueInLimit(tmpNode.Value.value))
                    {
                        Debug.Log(tmpNode.Value.value);
                        hasChanged = true;
                        break;
                    }
                }
                if(!hasChanged)
                {
                    node = _linkedBottom.First;
                    while (node.Next.Next != null)
                    {
                        var tmpNode = node;
                        node = node.Next;

                        if (IsValueInLimit(tmpNode.Value.value))
                        {
                            Debug.Log(tmpNode.Value.value);
                            hasChanged = true;
                            break;
                        }
                        _linkedBottom.RemoveFirst();
                        _linkedTop.AddLast(tmpNode);
                    }
                }
                if(!hasChanged)
                {
                    // The value the wheel had stays the one the event compares against.
                    var lastValue = _currentValue;
                    // A value below the minimum is reset to the minimum, any other to the maximum;
                    // the nested ResetCurrentValue runs this check and a snap again, and the
                    // caller's own snap that follows replaces that tween.
                    ResetCurrentValue(value < _limitMinValue ? _limitMinValue : _limitMaxValue);
                    _currentValue = lastValue;
                }
            }
        }

        private bool IsValueInLimit(int value)
        {
            // Example: with a range of 1 to 30, 31 fails the upper test; a bound of -1 turns its
            // test off.
            if (_limitMinValue != -1 && value < _limitMinValue) return false;
            if (_limitMaxValue != -1 && value > _limitMaxValue) return false;
            return true;
        }

        /// <summary>
        /// 格式化该轮值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private int GetFormatValue(int value)
        {
            switch(itemType)
            {
                case ItemType.Year:
                    {
                        // Years do not wrap: anything outside 1 to 9999 becomes -1, a blank cell.
                        return GetFormatValue(value, MinYear, MaxYear, false);
                    }
                case ItemType.Month:
                    {
                        return GetFormatValue(value, MinMonth, MaxMonth, true);
                    }
                case ItemType.Day:
                default:
                    {
                        return GetFormatValue(value, MinDay, MaxDay, true);
                    }
            }
        }

        private int GetFormatValue(int value, int minValue, int maxValue, bool isLoop)
        {
            if (value < minValue)
            {
                // Wrapping adds or removes one full cycle: month 0 becomes 12 - 1 + 0 + 1 = 12,
                // and month 13 becomes 1 + 13 - 12 - 1 = 1; days wrap at 31 whatever the month,
                // leaving shorter months to the limit range.
                if (isLoop) return maxValue - minValue + value + 1;
                else return -1;
            }
            if (value > maxValue)
            {
                if (isLoop) return minValue + value - maxValue - 1;
                else return -1;
            }
            return value;
        }

        private Color GetTextColor(float deltaY)
        {
            // Opacity follows the distance from the center: with a half height of 100, y 50 gives
            // rate 0.5, so alpha is the preset's alpha times colorCurve at 0.5; at 100 or beyond
            // the rate is 0.
            float rate = 1 - Mathf.Min(1, Mathf.Abs(deltaY) / _containerHalfHeight);
            var evaluate = _colorCurve.Evaluate(rate);
            var color = Global.Color;
            color.r = _txtColor.r;
            color.g = _txtColor.g;
            color.b = _txtColor.b;
            color.a = _txtColor.a * evaluate;
            return color;
        }
    }
}
