/*
 * Buff icon that removes itself from EffectIcon's dictionary and destroys its GameObject once its
 * duration has elapsed. A duration of zero means the icon never expires.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemEffectIcon : MonoBehaviour 
{
	public Image imageIcon;
	public Image border;
	[HideInInspector]
	public int id;
	public float duration;
	float curTimeCountdown; 
	public float Duration
	{
		get
		{
			return duration;
		}

		set
		{
			duration = value;
			// Only a non-zero value restarts the countdown. Assigning the public field directly
			// leaves curTimeCountdown at 0, so Update never counts that icon down.
			if(duration != 0)
			{
				curTimeCountdown = duration ;
			}
		}
	}
	// Update is called once per frame
	void Update ()
	{
		if(duration != 0)
		{
			// Once the countdown reaches zero, this block never runs again until a new duration is
			// set.
			if(curTimeCountdown > 0)
			{
				curTimeCountdown -= Time.deltaTime ;
				if(curTimeCountdown <=  0)
				{
					if(ManualSingletonMono<EffectIcon>.Instance.dictEffectIcons.ContainsKey(id))
					{
						ManualSingletonMono<EffectIcon>.Instance.dictEffectIcons.Remove(id);
					}
					Destroy(gameObject);
				}
			}
		}
	}
}
