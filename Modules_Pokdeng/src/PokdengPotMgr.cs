/*
 * Manages the chip objects shown on a card table as a pooled, single-instance manager. Init must
 * run first: it supplies the parent transform and the template object that new chips are cloned
 * from. Sending chips to the table splits an amount into denominations from
 * PokdengConfig.chipsConfig, takes one chip object per piece from the pool or a new clone, and
 * animates it to a random spot. Chips on the table are kept in _potList until they are taken for a
 * seat or the banker; they fly there and return to the pool. Reset and Destroy clear the table.
 */
using System.Collections.Generic;
using DG.Tweening;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Pokdeng
{
    public class PokdengPotMgr : Singleton<PokdengPotMgr>
    {
        /// <summary>
        /// Template for new chips, found by name under the parent transform in Init.
        /// </summary>
        private GameObject _chipPrefab;
        private Transform transform;
        /// <summary>
        /// Chips currently lying on the table; GetChipsFromTable removes the ones it hands out.
        /// </summary>
        private List<PokdengPot> _potList = new List<PokdengPot>();
        /// <summary>
        /// Hidden chips waiting for reuse by GetOnePot.
        /// </summary>
        private Stack<PokdengPot> _potPool = new Stack<PokdengPot>();

        public void Init(Transform tr)
        {
            transform = tr;
            _chipPrefab = transform.Find("PokdengPot").gameObject;
            _potList = new List<PokdengPot>();
        }

        public void Destroy()
        {
            for (var i = 0; i < _potList.Count; i++)
            {
                if (_potList[i] != null)
                {
                    _potList[i].Destroy();
                }
            }

            _potPool.Clear();
            _potList.Clear();
            DeleteInstance();
        }

        /// <summary>
        /// Greedy split in chipsConfig order; any remainder below every denomination is dropped. If
        /// chipsConfig held 100, 50, 10, then 270 gives 100, 100, 50, 10, 10.
        /// </summary>
        private List<ulong> GetChipsNumberByTotalChips(ulong totalChips)
        {
            List<ulong> config = PokdengConfig.chipsConfig;
            List<ulong> list = new List<ulong>();

            for (int i = 0; i < config.Count; i++)
            {
                if (totalChips >= config[i])
                {
                    int num = (int)(totalChips / config[i]);
                    for (int j = 0; j < num; j++)
                    {
                        list.Add(config[i]);
                    }

                    totalChips %= config[i];
                }
            }

            return list;
        }

        /// <summary>
        /// Same as GetChipsNumberByTotalChips but with a strict comparison, so a denomination equal
        /// to the amount is skipped and smaller pieces are used. With 100, 50, 10, the amount 50
        /// becomes five 10s. Each piece is smaller than the amount, which lets GetChipsFromTable
        /// recurse on the pieces.
        /// </summary>
        private List<ulong> SplitTotalChips(ulong totalChips)
        {
            List<ulong> config = PokdengConfig.chipsConfig;
            List<ulong> list = new List<ulong>();

            for (int i = 0; i < config.Count; i++)
            {
                if (totalChips > config[i])
                {
                    int num = (int)(totalChips / config[i]);
                    for (int j = 0; j < num; j++)
                    {
                        list.Add(config[i]);
                    }

                    totalChips %= config[i];
                }
            }

            return list;
        }

        /// <summary>
        /// Takes a chip of exactly this value off the table; if none exists, it breaks the value
        /// into smaller pieces and collects those instead. Pieces with no matching chip are left
        /// out, so the result can be worth less than requested.
        /// </summary>
        public List<PokdengPot> GetChipsFromTable(ulong chips)
        {
            var result = new List<PokdengPot>();
            for (int i = 0; i < _potList.Count; i++)
            {
                var pot = _potList[i];
                if (pot.chips == chips)
                {
                    _potList.Remove(pot);
                    result.Add(pot);
                    // After a match this drops to zero, so later chips match only if they hold
                    // zero.
                    chips -= pot.chips;
                }
            }

            if (chips == 0)
            {
                return result;
            }

            var listChips = SplitTotalChips(chips);
            for (int i = 0; i < listChips.Count; i++)
            {
                var item = listChips[i];
                var listPot = GetChipsFromTable(item);
                if (listPot.Count > 0)
                {
                    result.AddRange(listPot);
                }
            }

            return result;
        }

        /// <summary>
        /// New clones are parented with worldPositionStays false, so they keep their local layout
        /// under the manager transform.
        /// </summary>
        private PokdengPot GetOnePot()
        {
            PokdengPot script;
            if (_potPool.Count > 0)
            {
                script = _potPool.Pop();
            }
            else
            {
                var pot = GameObject.Instantiate(_chipPrefab);
                pot.transform.SetParent(transform, false);
                pot.transform.localScale = Vector3.one;
                script = new PokdengPot();
                script.Init(pot.transform);
            }

            // Moved to the end of the sibling order so the chip is drawn above chips already on
            // the table.
            script.transform.SetAsLastSibling();
            return script;
        }

        /// <summary>
        /// The table chip count modulo 4 picks the area: 0 lower left, 1 lower right, 2 upper left,
        /// 3 upper right. For example, a count of 5 gives x in 0 to 120 and y in -14 to 37. z is
        /// always 0.
        /// </summary>
        private Vector3 GetPotTablePosition()
        {
            int count = _potList.Count;
            float x = 0;
            float y = 0;
            if (count % 4 == 0)
            {
                x = Random.Range(-120f, 0f);
                y = Random.Range(-14f, 37f);
            }
            else if (count % 4 == 1)
            {
                x = Random.Range(0f, 120f);
                y = Random.Range(-14f, 37f);
            }
            else if (count % 4 == 2)
            {
                x = Random.Range(-120f, 0f);
                y = Random.Range(37f, 60f);
            }
            else if (count % 4 == 3)
            {
                x = Random.Range(0f, 120f);
                y = Random.Range(37f, 60f);
            }

            return new Vector3(x, y);
        }

        /// <summary>
        /// Arcs the chip through a midpoint lifted by (-30, 100) and stops slightly short of
        /// endPos. For start (0,0), end (100,200) and coefX 0.9, it stops at (90,196) via (15,198).
        /// </summary>
        public void DoAnima(Vector3 startPos, Vector3 endPos, PokdengPot pot)
        {
            pot.transform.localPosition = startPos;
            var coefX = 0.9f + (0.03f) * Random.Range(0f, 1f);
            var coefY = 0.98f;
            var point2 = new Vector3((endPos.x - startPos.x) * coefX + startPos.x, (endPos.y - startPos.y) * coefY + startPos.y);
            var raiseOffset = new Vector3(-30, 100);
            Vector3[] path1 =
            {
                startPos,
                new Vector3((startPos.x + point2.x) / 2.0f + raiseOffset.x, (startPos.y + point2.y) / 2.0f + raiseOffset.y),
                point2
            };

            Sequence s = DOTween.Sequence();
            s.Append(pot.transform.DOLocalPath(path1, 0.5f, PathType.CatmullRom, PathMode.Full3D, 10));
            s.PlayForward();
        }

        /// <summary>
        /// Samples 21 points at t = 0, 0.05, … 1.0 from DummyWorld.Bezier.GetPoint. The control
        /// points sit 40% and 70% of the way in x, 10 above and 10 below end.y. z is dropped by the
        /// Vector2 casts. The chip then follows these points linearly over 0.5 s with OutSine
        /// easing.
        /// </summary>
        public void DoPotAnima(Vector3 start, Vector3 end, PokdengPot pot)
        {
            int count = 21;
            pot.transform.localPosition = (Vector2)start;
            var paths = new Vector3[count];
            var p1 = (Vector2)start;
            var ctrl1 = p1;
            var ctrl2 = new Vector3(p1.x + (end.x - p1.x) * 0.4f, end.y + 10);
            var ctrl3 = new Vector3(p1.x + (end.x - p1.x) * 0.7f, end.y - 10);
            var p2 = (Vector2)end;

            for (int i = 0; i < count; i++)
            {
                var p = DummyWorld.Bezier.GetPoint(ctrl1, ctrl2, ctrl3, p2, i * 0.05f);
                paths[i] = p;
            }

            var path = pot.transform.DOLocalPath(paths, 0.5f, PathType.Linear, PathMode.Full3D, 10)
                .SetEase(Ease.OutSine);
        }

        public void MoveToTable(Vector3 startPos, Vector3 endPos, PokdengPot pot)
        {
            float speedCoef = (endPos - startPos).magnitude;
            Vector3[] path2 =
            {
                startPos,
                (endPos / (speedCoef * 0.5f)),
                endPos
            };

            pot.transform.localPosition = startPos;
            pot.transform.DOKill();
            pot.transform.DOLocalPath(path2, 0.5f, PathType.CatmullRom, PathMode.Full3D, 10);
            // The integer overload excludes the upper bound, so the angle is -60 to 59. The
            // rotation starts at 0.3 s and lasts 0.2 s, so it ends with the 0.5 s path.
            var angle = Random.Range(-60, 60);
            pot.transform.DOLocalRotate(new Vector3(0, 0, angle), 0.2f).SetDelay(0.3f);
        }

        /// <summary>
        /// One chip per denomination piece, each flown from the seat to its own random table spot
        /// and then recorded on the table.
        /// </summary>
        public void MoveToTable(Vector3 seatPos, ulong chips)
        {
            var numbers = GetChipsNumberByTotalChips(chips);
            for (int i = 0; i < numbers.Count; i++)
            {
                var pot = GetOnePot();
                pot.SetChips(numbers[i]);
                pot.Show();
                var startPos = seatPos;
                var endPos = GetPotTablePosition();
                DoPotAnima(startPos, endPos, pot);
                _potList.Add(pot);
            }
        }

        /// <summary>
        /// Same as MoveToTable, starting from PokdengConfig.BankerSeatPos.
        /// </summary>
        public void BankerMoveToTable(ulong chips)
        {
            var numbers = GetChipsNumberByTotalChips(chips);
            for (int i = 0; i < numbers.Count; i++)
            {
                var pot = GetOnePot();
                pot.SetChips(numbers[i]);
                pot.Show();
                var startPos = PokdengConfig.BankerSeatPos;
                var endPos = GetPotTablePosition();
                DoPotAnima(startPos, endPos, pot);
                _potList.Add(pot);
            }
        }

        /// <summary>
        /// Killing tweens first stops a running path from moving the chip after it is hidden. This
        /// does not remove the chip from _potList; callers handle that.
        /// </summary>
        public void BackToPool(PokdengPot pot)
        {
            pot.transform.DOKill();
            pot.Hide();
            this._potPool.Push(pot);
        }

        /// <summary>
        /// Chips are returned to the pool only when their move completes. If any denomination finds
        /// nothing on the table, the remaining denominations are not processed.
        /// </summary>
        public void MoveToSeat(Vector3 seatPos, ulong chips)
        {
            var numbers = GetChipsNumberByTotalChips(chips);
            for (int i = 0; i < numbers.Count; i++)
            {
                var pots = GetChipsFromTable(numbers[i]);
                if (pots == null || pots.Count == 0) return;
                for (int j = 0; j < pots.Count; j++)
                {
                    PokdengPot pot = pots[j];
                    if (pot != null)
                    {
                        pot.transform.DOKill();
                        try
                        {
                            // pot is declared inside the loop, so each callback pools its own
                            // chip.
                            pot.transform.DOLocalMove(seatPos, 0.5f).OnComplete(() => { BackToPool(pot); });
                        }
                        catch (System.Exception e)
                        {
                            CDebug.Log("MoveToSeat Exception seatPos = " + seatPos);
                            CDebug.Log(e);
                            // On failure the chip is pooled at once rather than left hidden in
                            // mid-move.
                            BackToPool(pot);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as MoveToSeat, targeting PokdengConfig.BankerSeatPos and without the exception
        /// handling.
        /// </summary>
        public void MoveToBanker(ulong chips)
        {
            var numbers = GetChipsNumberByTotalChips(chips);
            for (int i = 0; i < numbers.Count; i++)
            {
                var pots = GetChipsFromTable(numbers[i]);
                if (pots == null || pots.Count == 0) return;
                for (int j = 0; j < pots.Count; j++)
                {
                    PokdengPot pot = pots[j];
                    if (pot != null)
                    {
                        pot.transform.DOKill();
                        pot.transform.DOLocalMove(PokdengConfig.BankerSeatPos, 0.5f).OnComplete(() => { BackToPool(pot); });
                    }
                }
            }
        }

        /// <summary>
        /// Pools every table chip, then starts an empty list. Chips still flying to a seat are no
        /// longer in _potList, so they are not affected.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < _potList.Count; i++)
            {
                BackToPool(_potList[i]);
            }

            _potList = new List<PokdengPot>();
        }
    }
}
