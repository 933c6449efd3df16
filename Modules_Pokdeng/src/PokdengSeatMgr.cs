/*
 * Manages the nine regular seats plus separate banker and self seats, and animates the regular
 * seats around a ring so that a chosen seat ends at virtual position 0. Init must run first: it
 * finds each seat and bet object by name and gives every regular seat a seat id equal to its index
 * and a matching virtual id. Virtual ids index PokdengConfig.setaPos, so they decide where each
 * seat is drawn, while seat ids stay fixed until ClearData. RotateSeat runs as a coroutine that
 * starts one path tween per seat and waits on a shared flag before calling back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Modules_Pokdeng
{
    public class PokdengSeatMgr
    {
        /// <summary>
        /// Left steps a seat to lower virtual ids and Right to higher ones; RotateSingleSeat
        /// receives it cast to int.
        /// </summary>
        private enum Direction
        {
            Left,
            Right,
        }

        private List<PokdengSeat> _pokdengSeats = new List<PokdengSeat>();
        private PokdengSeat _bankerSeat;
        private PokdengSeat _selfSeat;
        private Transform _seatLayerTransform;
        private Transform _betLayerTransform;
        /// <summary>
        /// Set when a rotation starts and cleared only when the last seat's tween completes;
        /// RotateSeat polls it to know that all seats have arrived.
        /// </summary>
        private bool _isPlayingRotateAnim = false;

        /// <summary>
        /// Each seat's path duration; StartRotateSeat and RotateSeatNotAnim overwrite it, so the
        /// latest call decides the speed.
        /// </summary>
        public float rotateTime = 1f;
        public Ease rotateEase = Ease.OutQuart;

        public void Init(Transform seatLayer, Transform betLayer)
        {
            _seatLayerTransform = seatLayer;
            _betLayerTransform = betLayer;

            // 初始化普通座位
            _pokdengSeats = new List<PokdengSeat>();
            // Seat index i pairs with the children named PokdengSeat(i + 1) and PokdengBet(i + 1).
            for (int i = 0; i < 9; i++)
            {
                Transform seat = _seatLayerTransform.Find($"PokdengSeat{i + 1}");
                Transform bet = _betLayerTransform.Find($"PokdengBet{i + 1}");
                PokdengSeat pokdengSeat = new PokdengSeat(seat, bet);
                pokdengSeat.SetSeatId((byte)i);
                pokdengSeat.SetVirtualSeatId(i);
                _pokdengSeats.Add(pokdengSeat);
            }

            Transform bankerTransform = _seatLayerTransform.Find("BankerPokdengSeat");
            Transform bankerBetTransform = _betLayerTransform.Find("BankerPokdengBet");
            _bankerSeat = new PokdengSeat(bankerTransform, bankerBetTransform);
            // The banker seat is kept out of _pokdengSeats, so rotation, GetSeatByVid and
            // GetEmptySeat never touch it.
            _bankerSeat.SetVirtualSeatId(9);

            Transform selfTransform = _seatLayerTransform.Find("SelfPokdengSeat");
            Transform selfBetTransform = _betLayerTransform.Find("SelfPokdengBet");
            _selfSeat = new PokdengSeat(selfTransform, selfBetTransform);
            _selfSeat.SetVirtualSeatId(0);
        }

        public void InitSeat()
        {
            for (int i = 0; i < _pokdengSeats.Count; i++)
            {
                _pokdengSeats[i].SetSeatEmpty();
            }
        }

        /// <summary>
        /// isSelf wins over the banker check; otherwise seatId is a direct index into the regular
        /// seats, and an out-of-range id returns null.
        /// </summary>
        public PokdengSeat GetSeat(byte bankerSeateId, byte seatId, bool isSelf)
        {
            PokdengSeat pokdengSeat = null;
            if (isSelf)
            {
                pokdengSeat = GetSelfSeat();
                return pokdengSeat;
            }
            else if (seatId == bankerSeateId)
            {
                pokdengSeat = GetBankerSeat();
                return pokdengSeat;
            }
            else
            {
                if (seatId < _pokdengSeats.Count && _pokdengSeats[seatId] != null)
                    pokdengSeat = _pokdengSeats[seatId];
                return pokdengSeat;
            }
        }

        public PokdengSeat GetBankerSeat()
        {
            return _bankerSeat;
        }

        public PokdengSeat GetSelfSeat()
        {
            return _selfSeat;
        }

        public void ShowEmptySeat()
        {
            for (int i = 0; i < _pokdengSeats.Count; i++)
            {
                _pokdengSeats[i].Show();
            }
        }

        /// <summary>
        /// Searches only the regular seats and returns null when none holds vid, including the
        /// banker's 9.
        /// </summary>
        public PokdengSeat GetSeatByVid(int vid)
        {
            PokdengSeat seat = null;
            foreach (var temp in _pokdengSeats)
            {
                if (temp.VirtualSeatId == vid)
                {
                    seat = temp;
                    break;
                }
            }

            return seat;
        }

        public void StartRotateSeat(int centerSeatId, bool isSitDown, Action callback = null)
        {
            rotateTime = 1f;
            // UIPokdeng hosts the coroutine because this class is not a MonoBehaviour.
            UIPokdeng.StartCoroutine(RotateSeat(centerSeatId, isSitDown, callback));
        }

        public void RotateSeatNotAnim(int centerSeatId, bool isSitDown, Action callback = null)
        {
            rotateTime = 0f;
            UIPokdeng.StartCoroutine(RotateSeat(centerSeatId, isSitDown, callback));
        }

        public IEnumerator RotateSeat(int centerSeatId, bool isSitDown, Action callback = null)
        {
            // An out-of-range index completes at once without animating, and the self seat is not
            // shown on this path.
            if (centerSeatId > _pokdengSeats.Count - 1)
            {
                callback?.Invoke();
                yield break;
            }

            PokdengSeat seat = _pokdengSeats[centerSeatId];
            int vid = seat.VirtualSeatId;
            int seatId = seat.SeatId;
            // Virtual id 0 means the seat is already at the target position, so no tween runs.
            if (vid == 0)
            {
                callback?.Invoke();
                if (isSitDown)
                    ShowSelfSeat();
                yield break;
            }

            _isPlayingRotateAnim = true;
            Direction direction = Direction.Right;
            int len = _pokdengSeats.Count;
            // Picks the shorter way round: with nine seats, vid 3 goes Left by 3 steps, vid 6 goes
            // Right by 9 - 6 = 3, and vid 4 still goes Left by 4.
            int offset = len - vid;
            if (vid < 5)
            {
                offset = vid;
                direction = Direction.Left;
            }

            int targetVid = 0;
            for (int i = 0; i < len; i++)
            {
                // The old virtual id is shifted by vid and wrapped into 0..len-1; with vid 3, a
                // seat at 1 gets 1 - 3 = -2, plus 9 = 7.
                targetVid = _pokdengSeats[i].VirtualSeatId - vid;
                if (targetVid > len)
                    targetVid -= len;
                if (targetVid < 0)
                    targetVid += len;
                // Must run before SetVirtualSeatId, because RotateSingleSeat reads the seat's old
                // virtual id as its path start.
                RotateSingleSeat(i, offset, (int)direction);
                _pokdengSeats[i].SetVirtualSeatId(targetVid);
            }

            // The callback and the self seat's appear animation wait for the last seat's tween.
            yield return new WaitUntil(() => !_isPlayingRotateAnim);
            callback?.Invoke();
            if (isSitDown)
                ShowSelfSeat();

        }

        private void RotateSingleSeat(int seatIndex, int offset, int direction)
        {
            PokdengSeat seat = _pokdengSeats[seatIndex];
            var rotatePaths = new List<Vector3>();
            // The path steps offset positions from the old virtual id, wrapping past either end; i
            // > 0 leaves out the start, which is set directly below. For vid 3 Left, a seat at 1
            // visits 0, 8, 7.
            int beginVid = seat.VirtualSeatId;
            int len = _pokdengSeats.Count;
            if (direction == (int)Direction.Right)
            {
                for (int i = 0; i <= offset; i++)
                {
                    int targetVirtualSeatId = beginVid + i;
                    if (targetVirtualSeatId >= len)
                        targetVirtualSeatId -= len;
                    if (i > 0)
                        rotatePaths.Add(PokdengConfig.setaPos[targetVirtualSeatId]);
                }
            }
            else
            {
                for (int i = 0; i <= offset; i++)
                {
                    int targetVirtualSeatId = beginVid - i;
                    if (targetVirtualSeatId < 0)
                        targetVirtualSeatId += len;
                    if (i > 0)
                        rotatePaths.Add(PokdengConfig.setaPos[targetVirtualSeatId]);
                }
            }

            seat.rectTransform.anchoredPosition = PokdengConfig.setaPos[beginVid];
            seat.rectTransform.DOPause();//放在设置默认坐标后面，不然tweener暂停设置坐标无效
            // CatmullRom through the intermediate seat positions moves each seat along the ring
            // instead of cutting straight across.
            seat.rectTransform.DOLocalPath(rotatePaths.ToArray(), rotateTime, PathType.CatmullRom)
                .SetEase(rotateEase).OnComplete(() =>
                {
                    seat.SetBeChipsPosition();
                    // Only the last seat clears the flag, which relies on every seat's tween
                    // sharing rotateTime and the ease.
                    if (seatIndex == _pokdengSeats.Count - 1)
                        _isPlayingRotateAnim = false;
                });
        }

        private void ShowSelfSeat()
        {
            _selfSeat.Show();
            _selfSeat.PlayAppearAnim();
        }

        public void HideEmptySeat()
        {
            for (int i = 0; i < _pokdengSeats.Count; i++)
            {
                if (_pokdengSeats[i].IsEmpty)
                {
                    _pokdengSeats[i].Hide();
                }
            }
        }

        public void ResetSeat()
        {
            foreach (PokdengSeat seat in _pokdengSeats)
            {
                seat.ResetSeatStatus();
            }

            // The self seat is left out of this reset.
            GetBankerSeat().ResetSeatStatus();
        }

        public PokdengSeat GetEmptySeat()
        {
            for (int i = 0; i < _pokdengSeats.Count; i++)
            {
                if (_pokdengSeats[i].IsEmpty)
                {
                    return _pokdengSeats[i];
                }
            }

            return null;
        }

        public void ClearData()
        {
            // Seat ids go back to each index here, but virtual ids keep whatever the last rotation
            // assigned.
            for (byte i = 0; i < _pokdengSeats.Count; i++)
            {
                _pokdengSeats[i].SetSeatId(i);
                _pokdengSeats[i].ClearData();
                _pokdengSeats[i].Show();
            }

            _selfSeat.ClearData();
            // The self seat stays hidden until a rotation with isSitDown calls ShowSelfSeat.
            _selfSeat.Hide();
            _bankerSeat.ClearData();
        }
    }
}
