/*
 * Holds the fixed layout data for the Pokdeng table: chip denominations, per-seat screen
 * positions, and card positions and rotations for dealt and shown hands. Every member is static
 * readonly, so the list references cannot be replaced, though list contents can still be changed.
 * The per-seat lists share one index order, as the inline comments on DealPokerPos show: the
 * bottom own seat first, then up the left side to the top, then down the right side.
 * PokdengPlayer.Bet indexes setaPos by the seat's VirtualSeatId, and PokdengPot maps a chip amount
 * to its index in chipsConfig.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace Modules_Pokdeng
{
    /// <summary>
    /// 設置桌面配置
    /// </summary>
    public static class PokdengConfig
    {
        /// <summary>
        /// Denominations in descending order, 15 entries from 1000000000 down to 100.
        /// PokdengPot.GetIconByChips turns the zero-based index into the sprite name
        /// pd_chip_(index+1), so 1000000000 uses pd_chip_1 and 100 uses pd_chip_15; inserting or
        /// reordering entries changes which sprite every amount gets.
        /// </summary>
        public static readonly List<ulong> chipsConfig = new List<ulong>
        {
            1000000000,     
            500000000,      
            100000000,      
            50000000,
            10000000,       
            5000000,        
            1000000,        
            500000,         
            100000,         
            50000,
            10000,          
            5000,           
            1000,           
            500,            
            100             
        };

        /// <summary> 椅子位置 </summary>
        public static readonly List<Vector2> setaPos = new List<Vector2>
        {
            new Vector2(-12, 212-  440), new Vector2(-342, 219-440), new Vector2(-526, -87),
            new Vector2(-467, 100), new Vector2(-289, 208), new Vector2(310, 208),
            new Vector2(473, 99), new Vector2(529, -87), new Vector2(349,  219-  440),
            new Vector3(4-2.6f, 197.7f)
        };
        /// <summary>
        /// PokdengPlayer.Bet uses this instead of setaPos when the player is self and not the
        /// banker; its y of -228 matches setaPos entry 0 (212 - 440), and only x differs (-74
        /// against -12).
        /// </summary>
        public static readonly Vector3 SelfSeatPos = new Vector3(-74, -228, 0);
        /// <summary>
        /// Same value as the tenth and last entry of setaPos (index 9), so that index and this
        /// field point at one spot.
        /// </summary>
        public static readonly Vector3 BankerSeatPos = new Vector3(4-2.6f, 197.7f);
        public static readonly Vector3 DealPokerStackPos = new Vector3(0, 2);
        public static readonly Vector3 OtherBankerIconPos = new Vector3(-60, 390, 0);
        public static readonly Vector3 SelfBankerIconPos = new Vector3(-90, -290 - 20, 0);
        public static readonly uint SysBankerUid = 88888;
        /// <summary>
        /// A byte, so it compares directly with PokdengPlayer.SeatId and the bankerSeatId values
        /// passed to the dealing methods.
        /// </summary>
        public static readonly byte sysBankerSeatId = 254;
        
        /// <summary> 庄家发牌位置 </summary>
        public static readonly Vector3 BankerDealPokerPos = new Vector3(0, 0, 68);

        /// <summary> 闲天发牌位置 </summary>
        public static readonly List<Vector3> DealPokerPos = new List<Vector3>
        {
            new Vector3(0, 0, -94),     //底部自己
            new Vector3(-21, 0,  -71),   //左下
            new Vector3(-28, 0,  -34),   //左下2
            new Vector3(-33, 0,  11f),     //左1
            new Vector3(-27, 0,  73),    //左上
            new Vector3(27,  0,   73),    //右上
            new Vector3(33,  0,  11f),     //右1
            new Vector3(28,  0, - 34),   //右下2
            new Vector3(21,  0,- 71),    //右下
        };

        /// <summary> 系统玩家下庄家注位置 </summary>
        public static readonly Vector3 SysBankerPotPos = new Vector3(12, 0, 81);

        /// <summary> 自己下注位置 </summary>
        public static readonly Vector3 selfBetPos = new Vector3(-74, -93);
        /// <summary> 下注位置 </summary>
        public static readonly List<Vector3> betPos = new List<Vector3>
        {
            new Vector3(-10, -93,0 ),  new Vector3(-327, -104,0),   new Vector3(-395, -30,0),
            new Vector3(-348, 71,0),  new Vector3(-290, 139,0),   new Vector3(308,139,0),
            new Vector3(356, 72,0),        new Vector3(409, -30,0),  new Vector3(332, -105,0),
        };
        /// <summary>
        /// Nine offsets in the same seat order as DealPokerPos, using x and z with y fixed at 0.
        /// Left and right seats mirror each other by the sign of x, for example entry 1 (-15, 0, 8)
        /// and entry 8 (15, 0, 8).
        /// </summary>
        public static readonly List<Vector3> PotMoveToPlayerOffset = new List<Vector3>
        {
            new Vector3(-14, 0, - 17),     //底部自己
            new Vector3(-15, 0,    8),   //左下
            new Vector3(-17, 0,   13),   //左下2
            new Vector3(-22, 0,   21),     //左1
            new Vector3(-25, 0,   33),    //左上
            new Vector3(25,  0,   33),    //右上
            new Vector3(22,  0,   21),     //右1
            new Vector3(17,  0,   13),   //右下2
            new Vector3(15,  0,    8),    //右下
        };

        /// <summary> 自己手牌位置 </summary>
        public static readonly List<Vector3> SelfPokerTwoPos = new List<Vector3>
        {
            new Vector3(-44, 50,2.7f),   new Vector3(- 0.6f,48.9f,0),//底部自己
        };

        /// <summary>
        /// Paired element by element with SelfPokerTwoPos: entry i is the rotation for the card at
        /// position i, tilting the two cards by +12 and -12 on z.
        /// </summary>
        public static readonly List<Vector3> SelfPokerTwoRotate = new List<Vector3>
        {
            new Vector3(0, 00,   12),   new Vector3(0, 0,   -12),//底部自己
        };

        /// <summary>
        /// Three-card counterpart of SelfPokerTwoPos; the first and last cards sit at the same
        /// height (48.5) and the middle card is raised to 57.2.
        /// </summary>
        public static readonly List<Vector3> SelfPokerThreePos = new List<Vector3>
        {
            new Vector3(-54.9f, 48.5f,2.7f), new Vector3(- 22.6f,57.2f,0), new Vector3(10.4f,48.5f,0),//底部自己
        };

        public static readonly List<Vector3> SelfPokerThreeRotate = new List<Vector3>
        {
            new Vector3(0, 22.63f ,   12),    new Vector3(0, 0 ,  0.08f), new Vector3(0, 0,   -12),//底部自己
        };

        /// <summary>
        /// Small x offsets for another player's two cards, paired with OtherDealPokerTwoRotation
        /// (+5 and -5 on z) to fan them slightly.
        /// </summary>
        public static readonly List<Vector3> OtherDealPokerTwoPos = new List<Vector3>
        {
            new Vector3(-5,0,0),    new Vector3(10,0,0),
        };

        public static readonly List<Vector3> OtherDealPokerTwoRotation = new List<Vector3>
        {
            new Vector3(0,0,5),    new Vector3(0,0,-5),
        };



        /// <summary>
        /// The middle card sits between the two outer ones (x 2) and slightly higher (y 1.5).
        /// </summary>
        public static readonly List<Vector3> OtherDealPokerThreePos = new List<Vector3>
        {
            new Vector3(-5,0,0),    new Vector3(2,1.5f,0),new Vector3(10,0,0),
        };

        public static readonly List<Vector3> OtherDealPokerThreeRotation = new List<Vector3>
        {
            new Vector3(0,0, 5),    new Vector3(0, 0,0),new Vector3(0,0,-5),
        };

        /// <summary>
        /// The ShowPoker lists hold the same values as the SelfPoker lists with the same card
        /// count, but they are separate lists, so changing one layout does not change the other.
        /// </summary>
        public static readonly List<Vector3> ShowPokerTwoPos = new List<Vector3>
        {
            new Vector3(-44, 50,2.7f),   new Vector3(- 0.6f,48.9f,0),//底部自己
        };

        public static readonly List<Vector3> ShowPokerTwoRotate = new List<Vector3>
        {
            new Vector3(0, 00,   12),   new Vector3(0, 0,   -12),//底部自己
        };

        public static readonly List<Vector3> ShowPokerThreePos = new List<Vector3>
        {
            new Vector3(-54.9f, 48.5f,2.7f), new Vector3(- 22.6f,57.2f,0), new Vector3(10.4f,48.5f,0),//底部自己
        };

        public static readonly List<Vector3> ShowPokerThreeRotate = new List<Vector3>
        {
            new Vector3(0, 22.63f ,   12),    new Vector3(0, 0 ,  0.08f), new Vector3(0, 0,   -12),//底部自己
        };
    }
}
