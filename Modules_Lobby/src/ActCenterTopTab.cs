/*
 * Uses the same toggle pattern as the left tab, for a top tab. Labels swap with the state and the
 * callback receives it. Switching on only hides the red dot, with no server report.
 */
using ValleZo;
using System;
using Modules_Lobby;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Modules_Lobby
{
public class ActCenterTopTab
{
    public Transform transform;
    public GameObject gameObject;
    Toggle _toggle;
    GameObject _onText;
    GameObject _offText;
    GameObject _redDot;

    Action<bool> _callback;
    
    public bool IsOn
    {
        get
        {
            return _toggle.isOn;
        }
        set
        {
            _toggle.isOn = value;
            // Toggle fires onValueChanged only on a real change, so this call keeps the labels in
            // step when the value is set to what it already was.
            OnToggleValueChanged(_toggle.isOn);
        }
    }

    public ActCenterTopTab(Transform t)
    {
        transform = t;
        gameObject = transform.gameObject;
        _toggle = transform.GetComponent<Toggle>();
        _toggle.onValueChanged.AddListener(OnToggleValueChanged);

        _onText = transform.Find("On").gameObject;
        _offText = transform.Find("Off").gameObject;

        _redDot = transform.Find("RedDot").gameObject;

        EventListener eventListener = transform.GetComponent<EventListener>();
        // Requires an EventListener on the tab; unlike the left tab there is no ClickEventListener
        // fallback.
        eventListener.mOnPointerDownHandler = OnPointerDown;
    }
    
    void OnPointerDown(PointerEventData eventData)
    {
        HotFixAudioPlayer.Play("CommonAudios/tab_btn_click.ogg");
    }

    void OnToggleValueChanged(bool isOn)
    {
        _callback?.Invoke(isOn);
        _onText.SetActive(isOn);
        _offText.SetActive(!isOn);

        if(isOn)
        {
            SetRedDotShow(false);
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
