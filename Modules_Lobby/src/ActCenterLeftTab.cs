/*
 * Drives one left-hand tab of the activity center from a Unity Toggle. The constructor finds the
 * tab's labels and red dot, and hooks pointer-down to a click sound. Each state change swaps the
 * visible label, shifts the red dot and passes the state to the callback set by OnValueChanged.
 * Turning the tab on while its red dot shows hides the dot and reports the click with the id, type
 * and period stored by BindData. BindData should therefore run first.
 */
using ValleZo;
using SuperScrollView;
using System;
using Modules_Lobby;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Modules_Lobby
{
public class ActCenterLeftTab
{
    public Transform transform;
    public GameObject gameObject;
    Toggle _toggle;
    Text _offText;
    Text _onText;
    GameObject _redDot;

    Action<bool> _callback;
    int _id;
    int _type;
    int _periodId;
    public bool IsOn
    {
        get
        {
            return _toggle.isOn;
        }
        set
        {
            // Unity's Toggle raises onValueChanged only when the value actually changes. The
            // explicit call refreshes the labels and red dot even when the value is unchanged; on
            // a real change the handler runs twice.
            _toggle.isOn = value;
            OnToggleValueChanged(_toggle.isOn);
        }
    }

    public ActCenterLeftTab(Transform t)
    {
        transform = t;
        gameObject = transform.gameObject;
        _toggle = transform.GetComponent<Toggle>();
        _toggle.onValueChanged.AddListener(OnToggleValueChanged);

        _offText = transform.Find("OffText").GetComponent<Text>();
        _onText = transform.Find("OnText").GetComponent<Text>();

        _redDot = transform.Find("RedDot").gameObject;
        // The red dot sits at x 113 when on and 94 when off, the same values the change handler
        // uses.
        _redDot.GetComponent<RectTransform>().AnchoredPositionX(IsOn ? 113 : 94);
        
        EventListener eventListener = transform.GetComponent<EventListener>();
        // The tab may carry either listener type, and the two OnPointerDown overloads match their
        // handler signatures. With neither component present, no click sound is attached.
        if (eventListener != null)
        {
            eventListener.mOnPointerDownHandler = OnPointerDown;
        }
        else
        {
            ClickEventListener clickEventListener = transform.GetComponent<ClickEventListener>();
            if (clickEventListener != null)
            {
                clickEventListener.SetPointerDownHandler(OnPointerDown);
            }
        }
    }
    
    void OnPointerDown(GameObject go)
    {
        HotFixAudioPlayer.Play("CommonAudios/tab_btn_click.ogg");
    }

    void OnPointerDown(PointerEventData eventData)
    {
        HotFixAudioPlayer.Play("CommonAudios/tab_btn_click.ogg");
    }
    
    public void BindData(int id, int type, int periodId = 0)
    {
        _id = id;
        _type = type;
        _periodId = periodId;
    }

    public void SetName(string name)
    {
        _offText.text = name;
        _onText.text = name;
    }

    void OnToggleValueChanged(bool isOn)
    {
        _callback?.Invoke(isOn);
        _onText.gameObject.SetActive(isOn);
        _offText.gameObject.SetActive(!isOn);
        _redDot.GetComponent<RectTransform>().AnchoredPositionX(isOn ? 113 : 94);
        // activeSelf is read before SetRedDotShow(false) hides the dot, so a click is reported
        // only while a dot is showing.
        if (isOn && _redDot.activeSelf)
        {
            SetRedDotShow(false);
            ActivityCenterInfo.RequestClickAct(_id, _type, _periodId);
            // 去红点
            ActivityCenterInfo.SetActivityRedDotValue(_type, _id, true);
        } 
        
    }

    public void SetRedDotShow(bool isShow)
    {
        _redDot.SetActive(isShow);
    }

    public void OnValueChanged(Action<bool> callback)
    {
        _callback = callback;
    }
}
}
