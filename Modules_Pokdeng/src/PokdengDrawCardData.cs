/*
 * Parameter bag for one card-drop animation: the card values from the server, per-card start
 * positions and scales, a drop time, and a callback run when the drop (not the flip) ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Modules_Pokdeng
{
    public class PokdengDrawCardData
    {
        // 服务器返回的牌信息int数组
        public int[] cardValues = null;
        // 下落起始坐标(每张牌可能不一样)
        public List<Vector3> cardStartPos = null;
        // 下落起始大小(每张牌可能不一样)
        public List<Vector3> cardStartScale = null;
        // 下落时间
        public byte downTime = 0;
        // 下落过程(只是下落动画，不含翻牌)播放完毕的回调
        public Action endCallback = null;
    }
}
