/*
 * Plays an emoticon animation chosen by ID for a limited time, then deactivates its object.
 * OnEnable starts the animation and resets the countdown. Update counts down and, when a
 * SpriteRenderer is present, copies the Image's current sprite and turns to face the main camera.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class EmoticonController : MonoBehaviour
{
    private int id = 0;
    public int ID
    {
        get { return id; }
        set {
            // The config lookup runs only when the value changes. If no config matches, nameAnim
            // keeps its previous animation while id still takes the new value.
            if (id != value)
            {
                var config = SGConfigManager.configEmoticon.GetEmoticonByID(value);
                if (config != null)
                {
                    this.nameAnim = config.animName;
                }
            }
            id = value;
        }
    }

    public string nameAnim { get; set; }

    private Animator anim;
    private Image image;

    public float timeout = 3f;
    public bool loopAnim = true;
    private float curTimeOut;

    private SpriteRenderer spriteRenderer;

    private Camera mainCam;

    void Awake()
    {
        anim = GetComponent<Animator>();
        image = GetComponent<Image>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        mainCam = Camera.main;
    }

	void OnEnable ()
    {
        if (loopAnim)
        {
            anim.Play(nameAnim);
        }
        else
        {
            // Without looping, the animation is held on its first frame by setting the Animator
            // speed to zero.
            anim.Play(nameAnim, 0, 0f);
            anim.speed = 0f;
        }

        curTimeOut = timeout;
    }
	
	void Update ()
    {
        // A timeout of zero or less turns off both the auto-hide and the sprite and facing
        // updates.
        if (timeout > 0)
        {
            curTimeOut -= Time.deltaTime;
            if (curTimeOut <= 0)
            {
                curTimeOut = timeout;
                gameObject.SetActive(false);
            }

            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = image.sprite;
                transform.LookAt(transform.position + mainCam.transform.rotation * Vector3.back, mainCam.transform.rotation * Vector3.up);
            }
        }
    }

    public void OnClickedShowEmoticon()
    {
        ManualSingletonMono<EmoticonUI>.Instance.InvokeShowEmoticon(id);
    }
}
