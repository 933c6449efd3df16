/*
 * Wraps one seated player, pairing the login data received for that player with the PokdengSeat
 * view that draws them, and forwards game events such as bets, dealing, showing hands and standing
 * up to the seat. Setting Seat shows it; setting PlayerData refreshes chips and name on the seat
 * if one is attached. Setting PlayerStatus updates the avatar mask and wait marker, so Seat must
 * be assigned before PlayerStatus. SeatId, Uid and IsSelf read the login data, and Bet also passes
 * the chip movement to PokdengPotMgr.
 */
namespace Modules_Pokdeng
{
    using Modules_Lobby;
    using UnityEngine;

    /// <summary>
    /// 玩家对象
    /// </summary>
    public class PokdengPlayer
    {
        /// <summary>
        /// 玩家基本信息
        /// </summary>
        public PokdengPlayerLoginData PlayerData
        {
            // If Seat is not assigned yet, UpdateSeatInfo returns early, and the seat stays
            // unrefreshed until UpdateSeatInfo is called again after Seat is set.
            set
            {
                _playerData = value;
                UpdateSeatInfo();//界面更新
            }
            get
            {
                return _playerData;
            }
        }

        /// <summary>
        /// 玩家座位
        /// </summary>
        public PokdengSeat Seat
        {
            get
            {
                return _seat;
            }
            // value must be non-null, because Show is called on it right away.
            set
            {
                _seat = value;
                _seat.Show();
            }
        }

        /// <summary>
        /// 玩家状态
        /// </summary>
        public PokdengPlayerStatus PlayerStatus
        {
            get
            {
                return _playerStatus;
            }
            // Uses Seat without a null check, so Seat must be set first. The mask appears for
            // SitDownButNotInGame and InGameButNotBet; the wait marker appears only for the first
            // of these.
            set
            {
                _playerStatus = value;
                if (_playerStatus == PokdengPlayerStatus.SitDownButNotInGame || _playerStatus == PokdengPlayerStatus.InGameButNotBet)
                    Seat.ShowAvatarMask();
                else
                    Seat.HideAvatarMask();

                if (_playerStatus == PokdengPlayerStatus.SitDownButNotInGame)
                {
                    Seat.ShowWait();
                }
                else//出去坐下等待中，其他状态都隐藏
                {
                    Seat.HideWait();
                }
            }
        }

        public void ShowAskCardFlag(bool show)
        {
            Seat.ShowAskCardFlag(show);
        }

        public void HideAskCardFlag()
        {
            Seat.HideAskCardFlag();
        }
        /// <summary>
        /// leftSpeakTime defaults to 0; both values go straight to the seat's countdown.
        /// </summary>
        public void StartCountDown(float betTime, int leftSpeakTime = 0)
        {
            _seat.StartCountDown(betTime, leftSpeakTime);
        }
        public void StopCoutDown()
        {
            _seat.StopCoutDown();
        }

        /// <summary>
        /// 是否是自己
        /// </summary>
        public bool IsSelf
        {
            get
            {
                // The uint uid and the int Global.user.uid compare as long; needs
                // PlayerData to be set first.
                if (_playerData.uid == Global.user.uid)
                    return true;
                else
                    return false;
            }
            private set
            {
            }
        }

        /// <summary>
        /// 玩家的座位ID
        /// </summary>
        public byte SeatId
        {
            // Throws NullReferenceException if PlayerData has not been set; the same holds for Uid
            // and IsSelf.
            get
            {
                return _playerData.seatId;
            }
        }

        /// <summary>
        /// 玩家UID
        /// </summary>
        public uint Uid
        {
            get
            {
                return _playerData.uid;
            }
        }

        /// <summary>
        /// 玩家筹码
        /// </summary>
        public ulong SeatChips
        {
            // Reads the chips the seat currently displays, which UpdateSeatChips and Bet may have
            // changed since PlayerData arrived; returns 0 when no seat is attached.
            get
            {
                if (_seat == null)
                    return 0;

                return _seat.UserChips;
            }
        }

        /// <summary>
        /// 根据玩家数据基础信息刷新
        /// </summary>
        public void UpdateSeatInfo()
        {
            if (_seat == null || _playerData == null)
                return;

            _seat.SetUserChips(_playerData.userChips);
            _seat.SetUserName(_playerData.name);
        }

        /// <summary>
        /// 单独刷新玩家筹码，金额变动会用到
        /// </summary>
        /// <param name="seatChips"></param>
        public void UpdateSeatChips(ulong seatChips)
        {
            if (_seat == null)
                return;

            _seat.SetUserChips(seatChips);
        }

        /// <summary>
        /// 更新VIP等级
        /// </summary>
        /// <param name="vipLevel"></param>
        public void UpdateVipLevel(int vipLevel)
        {
            // With no seat, returns before storing the level, so PlayerData keeps the old
            // vipLevel. The int is cast to uint for storage, while the seat gets the original int.
            if (_seat == null)
                return;

            _playerData.vipLevel = (uint)vipLevel;
            _seat.SetUserVipLevel(vipLevel);
        }

        /// <summary>
        /// 玩家下注
        /// </summary>
        /// <param name="betData"></param>
        public void Bet(PokdengPlayerBetData betData)
        {
            // Keeps the bet both in this object and in PlayerData, so PlayerData must be set.
            SetBetChips(betData.betChips);
     
            _seat.SetBetChips(betData.betChips);
            _seat.SetUserChips(betData.userChips);

            // setaPos holds Vector2 values, converted here to Vector3 with z = 0. The own player
            // uses SelfSeatPos instead, unless UIPokdeng reports the own player as banker.
            Vector3 targetPos = PokdengConfig.setaPos[_seat.VirtualSeatId];
            if (IsSelf && !UISingletonWindow<UIPokdeng>.Instance.IsSelfBanker)
            {
                targetPos = PokdengConfig.SelfSeatPos;
            }
            // Passes the start position and the bet amount; the chip movement itself is handled by
            // PokdengPotMgr.
            Singleton<PokdengPotMgr>.Instance.MoveToTable(targetPos, betData.betChips);
        }

        /// <summary>
        /// 玩家博牌
        /// </summary>
        /// <param name="pokData"></param>
        public void Pok(PokdengPlayerPokData pokData)
        {
            _seat.PlayPokAnim(pokData.handPoker);
        }

        /// <summary>
        /// 闲家发牌
        /// </summary>
        /// <param name="dealCallback"></param>
        public void DealOnePoker(PokdengDealThirdPokerData dealData, System.Action dealCallback = null)
        {
            // Deals with round 2 and a 0.3 s delay. The own player goes through DealSelfPoker;
            // every other player, banker or not, goes through Deal with the same arguments.
            // dealData is read only for its bankerSeatId.
            if (IsSelf)
                _seat.DealSelfPoker(2, 0.3f, dealCallback);
            else
            {
                if (dealData.bankerSeatId == SeatId)
                    _seat.Deal(2, 0.3f, dealCallback);
                else
                    _seat.Deal(2, 0.3f, dealCallback);
            }
        }

        /// <summary>
        /// 发牌
        /// </summary>
        /// <param name="callback"></param>
        public void DealPoker(byte bankerSeatId, int round, float delay, System.Action callback)
        {
            // Same split as DealOnePoker, using the caller's round, delay and callback.
            if (IsSelf)
                _seat.DealSelfPoker(round, delay, callback);
            else
            {
                if (bankerSeatId == SeatId)
                    _seat.Deal(round, delay, callback);
                else
                    _seat.Deal(round, delay, callback);
            }
        }

        /// <summary>
        /// 展示牌型
        /// </summary>
        /// <param name="handPoker"></param>
        public void ShowCardType(PokdengHandPokerData handPoker, bool playAudio = false)
        {
            _seat.ShowCardType(handPoker, playAudio);
        }

        public void ShowAllHandPoker(PokdengHandPokerData handPoker)
        {
            // A null hand is ignored, so the seat keeps its current cards.
            if (handPoker == null)
                return;

            _seat.ShowAllHandPoker(handPoker);
        }
        public void ShowAllDealPoker(int cardCount)
        {
            _seat.ShowAllDealPoker(cardCount);
        }

        /// <summary>
        /// 玩家离座
        /// </summary>
        public void StandUp()
        {
            if (_seat == null)
                return;

            // The stand-up animation starts before Reset clears the seat status, and _seat stays
            // assigned afterwards.
            _seat.PlayStandUpAnim();
            Reset();
        }

        /// <summary>
        /// 设置当前下注筹码
        /// </summary>
        /// <param name="betChips"></param>
        public void SetBetChips(ulong betChips)
        {
            _betChips = betChips;
            PlayerData.betChips = betChips;
        }

        /// <summary>
        /// 取得当前下注筹码
        /// </summary>
        /// <returns>_betChips</returns>
        public ulong GetBetChips()
        {
            return _betChips;
        }

        private PokdengPlayerLoginData _playerData;
        private PokdengSeat _seat;
        private PokdengPlayerStatus _playerStatus;
        /// <summary>
        /// Starts at 0 and changes only through SetBetChips, which Bet also calls.
        /// </summary>
        private ulong _betChips = 0;//玩家当前下注筹码
        /// <summary>
        /// Stored and returned exactly as given; it is signed, so it can hold a negative change.
        /// </summary>
        private long _deltaChips;//玩家手牌得到的筹码

        /// <summary>
        /// 设置玩家手牌的筹码
        /// </summary>
        /// <param name="deltaChips"></param>
        public void SetDeltaChips(long deltaChips)
        {
            this._deltaChips = deltaChips;
        }

        /// <summary>
        /// 获取玩家手牌的筹码
        /// </summary>
        /// <returns></returns>
        public long GetDeltaChips()
        {
            return _deltaChips;
        }

        /// <summary>
        /// 显示自己手牌的牌值
        /// </summary>
        /// <param name="values"></param>
        public void SetSelfPokerValue(int[] values)
        {
            if (_seat != null)
            {
                _seat.SetSelfPokerValue(values);
            }
        }

        /// <summary>
        /// 玩家直接显示第二张牌
        /// </summary>
        public void ShowSelfSecondPoker()
        {
            if (_seat != null)
            {
                _seat.ShowSelfSecondPoker();
            }
        }

        /// <summary>
        /// 玩家重置信息
        /// </summary>
        public void Reset()
        {
            // Only resets the seat view; _betChips, _deltaChips and PlayerData are left unchanged.
            if (_seat != null)
                _seat.ResetSeatStatus();
        }
    }
}
