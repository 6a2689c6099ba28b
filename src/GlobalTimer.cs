/*
 * Runs one-second countdowns for six timed features and reports each new value through a matching
 * callback. Each Set method writes its starting value straight into the backing field, so no
 * callback fires on reset. It then restarts a repeating Unity invoke. Each tick lowers the value
 * through its property, which raises the callback when the value changes, and the tick cancels
 * itself once the value runs out. The ranking countdown counts whole seconds, while the other five
 * drop by 1000 per tick.
 */
using UnityEngine;
using System;

public class GlobalTimer : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; instances that wake later leave it unchanged.
    /// </summary>
    public static GlobalTimer Instance { get; private set; }

    /// <summary>
    /// Time by second
    /// </summary>
    int secRemainRewardRanking;
    /// <summary>
    /// Time by ms
    /// </summary>
    long secRemainBoostExpByHour;
    long secRemainBoostCoinByHour;

    long secRemainToResetFreeLootBox;

    long secRemainMembership;

    long secRemainRentCar;


    /// <summary>
    /// The setters below raise these before writing the field, so a handler that reads the property
    /// still sees the previous value.
    /// </summary>
    public Action<int> secRemainRewardRankingChanged;
    public Action<long> secRemainBoostExpByHourChanged;
    public Action<long> secRemainBoostCoinByHourChanged;
    public Action<long> secRemainToResetFreeLootBoxChanged;
    public Action<long> secRemainMembershipChanged;
    public Action<long> secRemainRentCarChanged;

    public int SecRemainRewardRanking
    {
        get { return secRemainRewardRanking; }
        set
        {
            if (secRemainRewardRanking != value && secRemainRewardRankingChanged != null)
            {
                secRemainRewardRankingChanged(value);
            }
            secRemainRewardRanking = value;
        }
    }

    public long SecRemainBoostExpByHour
    {
        get { return secRemainBoostExpByHour; }
        set
        {
            if (secRemainBoostExpByHour != value && secRemainBoostExpByHourChanged != null)
            {
                secRemainBoostExpByHourChanged(value);
            }
            secRemainBoostExpByHour = value;
        }
    }

    public long SecRemainBoostCoinByHour
    {
        get { return secRemainBoostCoinByHour; }
        set
        {
            if (secRemainBoostCoinByHour != value && secRemainBoostCoinByHourChanged != null)
            {
                secRemainBoostCoinByHourChanged(value);
            }
            secRemainBoostCoinByHour = value;
        }
    }

    public long SecRemainToResetFreeLootBox
    {
        get { return secRemainToResetFreeLootBox; }
        set
        {
            if (secRemainToResetFreeLootBox != value && secRemainToResetFreeLootBoxChanged != null)
            {
                secRemainToResetFreeLootBoxChanged(value);
            }
            secRemainToResetFreeLootBox = value;
        }
    }

    public long SecRemainMembership
    {
        get { return secRemainMembership; }
        set {
            if (secRemainMembership != value && secRemainMembershipChanged != null)
            {
                secRemainMembershipChanged(value);
            }
            secRemainMembership = value;
        }
    }

    public long SecRemainRentCar
    {
        get { return secRemainRentCar; }
        set
        {
            if (secRemainRentCar != value && secRemainRentCarChanged != null)
            {
                secRemainRentCarChanged(value);
            }
            secRemainRentCar = value;
        }
    }

    private void Awake()
    {
        if (OverloadSFS.isServerHeadless)
        {
            Destroy(this);
        }

        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void SetCountdownRewardRanking(long timeStartCountdown, long timeExpired)
    {
        DateTime dStart = Utils.ConvertMilsecToDateTime(timeStartCountdown);
        DateTime dTimeExpiredEvent = Utils.ConvertMilsecToDateTime(timeExpired);
        // The span is truncated to whole seconds by the int cast: dates 60.5 seconds apart give
        // 60, and the countdown ends after 60 ticks.
        secRemainRewardRanking = (int)(dTimeExpiredEvent - dStart).TotalSeconds;

        // Cancelling first stops a repeated call from stacking a second repeat, which would
        // decrement twice per second.
        this.CancelInvoke("InvokeCountdownRewardRanking");
        InvokeRepeating("InvokeCountdownRewardRanking", 1f, 1f);
    }

    void InvokeCountdownRewardRanking()
    {
        SecRemainRewardRanking--;
        // The repeat stops on the tick that reaches zero, or on the first tick if the value
        // started at or below zero.
        if (SecRemainRewardRanking <= 0)
        {
            this.CancelInvoke("InvokeCountdownRewardRanking");
        }
    }

    public void SetCountDownBoostItemByHour(long boostExpTimeLeft, long boostCoinTimeLeft)
    {
        secRemainBoostExpByHour = boostExpTimeLeft;
        secRemainBoostCoinByHour = boostCoinTimeLeft;

        this.CancelInvoke("InvokeCountDownBoostItem");
        InvokeRepeating("InvokeCountDownBoostItem", 1f, 1f);
    }

    void InvokeCountDownBoostItem()
    {
        // Each value drops only while positive, so one boost can finish and stay put while the
        // other keeps counting. A value that is not a multiple of 1000 goes below zero: 2500
        // becomes 1500, then 500, then -500.
        if(SecRemainBoostExpByHour > 0)
        {
            SecRemainBoostExpByHour -= 1000;
        }

        if(SecRemainBoostCoinByHour > 0)
        {
            SecRemainBoostCoinByHour -= 1000;
        }

        // The repeat stops only once both boosts have run out.
        if(SecRemainBoostExpByHour <= 0 && SecRemainBoostCoinByHour <= 0)
        {
            this.CancelInvoke("InvokeCountDownBoostItem");
        }
    }

    /// <summary>
    /// Countdown reset free loot box
    /// </summary>
    public void SetCountDownForResetFreeLootBox(long timeStartCountDown, long timeExpired)
    {
        // Stored as a plain difference of the two arguments with no unit conversion, then lowered
        // by 1000 per tick.
        secRemainToResetFreeLootBox = (timeExpired - timeStartCountDown);

        this.CancelInvoke("InvokeCountDownResetFreeLootBox");
        InvokeRepeating("InvokeCountDownResetFreeLootBox", 1f, 1f);
    }

    void InvokeCountDownResetFreeLootBox()
    {
        // Unlike the boost tick, reaching zero does not cancel at once; the next tick finds the
        // value not positive and cancels then.
        if (SecRemainToResetFreeLootBox > 0)
        {
            SecRemainToResetFreeLootBox -= 1000;
        }
        else
        {
            this.CancelInvoke("InvokeCountDownResetFreeLootBox");
        }
    }

    //countdown membership
    public void SetCountDownForMembership(long timeExpired)
    {
        // The argument is stored as the remaining amount itself, not converted from a timestamp,
        // and drops by 1000 per tick.
        secRemainMembership = timeExpired;

        this.CancelInvoke("InvokeCountDownMembership");
        InvokeRepeating("InvokeCountDownMembership", 1f, 1f);
    }

    void InvokeCountDownMembership()
    {
        if (SecRemainMembership > 0)
        {
            SecRemainMembership -= 1000;
        }
        else
        {
            this.CancelInvoke("InvokeCountDownMembership");
        }
    }

    //countdown rent car
    public void SetCountDownForRentCar(long timeExpired)
    {
        // As with membership, the argument is used directly as the remaining amount.
        secRemainRentCar = timeExpired;

        this.CancelInvoke("InvokeCountDownRentCar");
        InvokeRepeating("InvokeCountDownRentCar", 1f, 1f);
    }

    void InvokeCountDownRentCar()
    {
        if (SecRemainRentCar > 0)
        {
            SecRemainRentCar -= 1000;
        }
        else
        {
            this.CancelInvoke("InvokeCountDownRentCar");
        }
    }
}
