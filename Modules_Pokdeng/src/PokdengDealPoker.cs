/*
 * Deals cards with DOTween: Init records each card transform's current local position as its
 * destination, and Deal later tweens the card at a given index back to that position, then reports
 * completion through a callback.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Pokdeng
{
    public class PokdengDealPoker
    {
        private Vector3 _startPos = Vector3.zero;
        private Transform _transform;
        private List<Vector3> _endPos = new List<Vector3>();
        private List<Transform> _pokers;


        public void Init(List<Transform> pokers, Transform transform)
        {
            _pokers = pokers;
            _transform = transform;
            // Destinations are captured once here, so Init must run after the cards sit in their
            // final layout and before any Deal; _endPos[i] matches _pokers[i].
            _endPos = new List<Vector3>();
            for (int i = 0; i < _pokers.Count; i++)
            {
                _endPos.Add(_pokers[i].localPosition);
            }
        }

        public void DealSelfPoker(int round, float delay, Action callback)
        {
       
        }

        public void PokerToHand(int round)
        {
       
        }

        public void RenderSelfHandPoker(PokdengHandPokerData handPoker)
        {
           
        }

        public void Deal(int round, float delay, Action callback)
        {
            Vector3 pos = _transform.InverseTransformPoint(_startPos);

            // round indexes both lists and must be below the card count; the move takes 0.5 s
            // after delay, and the callback, which may be null, runs only on completion.
            _pokers[round].transform.DOLocalMove(_endPos[round], 0.5f).SetDelay(delay).OnComplete(() => callback?.Invoke());
        }


        public void DealOnePoker()
        {
            
        }

        public void DealBankerPoker(int round, float delay, Action callback)
        {
         
        }

        public void PlayFadeOutAnim()
        {
        
        }
    }
}
