using System;
using UnityEngine;

/// <summary>
/// An enemy that dashes at the princess. Within noticeDistance it waits dashPauseTime, then dashes
/// to where she stood when it noticed her. The tooth zone hurts it and breaks off a dash.
/// </summary>
public class Rat : MonoBehaviour
{
    public static Rat Instance { get; private set; }

    public Action OnHurted;
    public Action OnDash;
    public Action OnDashEnd;

    private float noticeDistance = 3f;
    private float dashPauseTime = 0.5f;
    private float dashTime = 0.4f;
    private Action ProcessDash;
    private Action BreakDash;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // A timer of -1 means the rat has not noticed her yet.
        float timer = -1f;
        bool isDashing = false;
        Vector3 dashStart = Vector3.zero;
        Vector3 dashTarget = Vector3.zero;

        ProcessDash = () =>
        {
            if (timer == -1f)
            {
                if ((Princess.Instance.transform.position - transform.position).magnitude > noticeDistance)
                    return;
                timer = 0f;
                dashTarget = Princess.Instance.transform.position;
            }

            timer += Time.deltaTime;
            if (!isDashing)
            {
                if (timer >= dashPauseTime)
                {
                    timer = 0f;
                    isDashing = true;
                    dashStart = transform.position;
                    OnDash();
                }
                return;
            }

            var t = Mathf.InverseLerp(0f, dashTime, timer);
            transform.position = Vector3.Lerp(dashStart, dashTarget, t);
            if (t == 1f)
                BreakDash();
        };

        BreakDash = () =>
        {
            if (isDashing)
                OnDashEnd();
            isDashing = false;
            timer = -1f;
        };
    }

    private void Update()
    {
        ProcessDash();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "PrincessAttackZone")
        {
            OnHurted();
            BreakDash();
        }
    }
}
