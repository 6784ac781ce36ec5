/*
 * Drives a circular meter, in degrees from 0 to 360, that fills while recharging and drains while
 * consuming, and writes the current angle into the circle's endAngle on each unpaused frame. A
 * full meter sends "CanSuper" to the object named "HRO" and switches the visible effect from this
 * object's renderer to the separate "activated" effect. SetState("consuming") switches the effect
 * back. Pause and Resume gate all updates, and Hide and Show fade the two visuals with iTween.
 */
using UnityEngine;

public class ChargeTimer : MonoBehaviour {
    public BuildCircleMesh circle;
    public float rechargeTime = 20f;
    public float consumeTime = 3f;
    public bool startAngleInsteadOfEndAngle = false;
    public bool bothAngles = false;

    /// <summary>
    /// Starts full, so on the first active recharging frame the meter goes past 360, is clamped and
    /// runs the full-meter branch at once.
    /// </summary>
    private float prog = 360f;
    private bool recharging = true;
    private bool isActive = true;
    private float rechargeRate;
    private float consumeRate;    
    private GameObject player;
    private GameObject activatedEffect;
    private MeshRenderer activatedEffectRenderer;
    private MeshRenderer thisEffectRenderer;
    private Color activatedEffectColor;
    private Color thisEffectColor;

	void Start () {
        player = GameObject.Find("HRO");
        activatedEffect = GameObject.Find("shardCounterActivated");
        if (activatedEffect != null)
        {
            activatedEffectRenderer = activatedEffect.GetComponentInChildren<MeshRenderer>();
            activatedEffectColor = activatedEffectRenderer.material.color;
            // The effect is made fully transparent, and its real colour is kept so that the
            // full-meter branch can restore it.
            activatedEffectRenderer.material.color = new Color(0, 0, 0, 0);
            thisEffectRenderer = GetComponentInChildren<MeshRenderer>();
            thisEffectColor = thisEffectRenderer.material.color;
        }

        SetRechargeTime(rechargeTime);
        SetConsumeTime(consumeTime);
	}
	
	void Update () {
        // A time scale of 0 pauses the game, and the meter with it.
        if (isActive && Time.timeScale > 0)
        {
            if (recharging)
            {
                // Dividing the scaled delta by timeScale gives roughly real time, so slow motion
                // does not slow the meter. With rechargeTime 20 the rate is 18 degrees a second,
                // and at timeScale 0.5 a 0.02 s frame gives 0.01 × 18 / 0.5 = 0.36 degrees.
                prog += Time.deltaTime * (rechargeRate / Time.timeScale);
                // While the meter is full and recharging, every frame pushes prog past 360 again,
                // so CanSuper is sent and the colours are reset on each frame.
                if (prog > 360)
                {
                    prog = 360;
                    if (player != null)
                    {
                        player.SendMessage("CanSuper", true, SendMessageOptions.DontRequireReceiver);
                    }
                    if (activatedEffect != null)
                    {
                        activatedEffectRenderer.material.color = activatedEffectColor;
                        thisEffectRenderer.material.color = new Color(0, 0, 0, 0);
                    }
                }
            }
            else
            {
                prog -= Time.deltaTime * (consumeRate / Time.timeScale);
                if (prog < 0) prog = 0;
            }
            circle.endAngle = prog;
        }
	}

    public void SetRechargeTime(float val) {
        this.rechargeTime = val;
        this.rechargeRate = ConvertToRate(val);
    }
        
    public void SetConsumeTime(float val) {
        this.consumeTime = val;
        this.consumeRate = ConvertToRate(val);
    }

    public void SetState(string state) {
        switch (state) {
            case ("recharging"):
                recharging = true;
                break;
            case ("consuming"):
                recharging = false;
                if (activatedEffect != null)
                {
                    activatedEffectRenderer.material.color = new Color(0, 0, 0, 0);
                    thisEffectRenderer.material.color = thisEffectColor;
                }
                break;
        }
    }

    public void Pause()
    {
        isActive = false;
    }

    public void Resume()
    {
        isActive = true;
    }

    public void Hide(float time){
        if (activatedEffect != null)
            iTween.ColorTo(activatedEffect, new Color(0, 0, 0, 0), time);
        iTween.ColorTo(this.gameObject, new Color(0, 0, 0, 0), time);
    }

    public void Show(float time) {
        if (prog == 360)
        {
            if (activatedEffect != null)
                iTween.ColorTo(activatedEffect, activatedEffectColor, time);
        }
        else
        {
            iTween.ColorTo(this.gameObject, thisEffectColor, time);
        }
    }

    /// <summary>
    /// A time of 0 gives positive infinity under float division, so the meter reaches its clamp in
    /// one frame.
    /// </summary>
    private float ConvertToRate(float toConvert) {
        return 360 / toConvert;
    }
}
