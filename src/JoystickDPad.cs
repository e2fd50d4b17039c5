using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class JoystickDPad : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDragHandler, IEndDragHandler
{
    public RectTransform canvas;
    float scale;
    public Image image;
    public Sprite defaultSprite, upSprite, rightSprite, downSprite, leftSprite;

    DPadDirection direction;
    int pointerId = -1;
    public float threshold;
    RectTransform rectTransform;
    Vector2 centerPos;
    public delegate void DPadAction(DPadDirection direction);
    public static event DPadAction OnDPadDirectionChanged;
    public bool isLeft;
    RectTransform parentRect;
    Vector2 screenSize;
    // Use this for initialization
    void Awake()
    {
        parentRect = (RectTransform)transform.parent;
        rectTransform = (RectTransform)transform;
    }
    void Start()
    {
        screenSize = new Vector2(Screen.width, Screen.height);
        // Converts reference-resolution units to screen pixels by height. For example, a 2160-high
        // screen with a 1080 reference gives a scale of 2.
        scale = screenSize.y / canvas.GetComponent<CanvasScaler>().referenceResolution.y;

        // if this being used on the left
        if (isLeft)
            centerPos = (parentRect.anchoredPosition + (rectTransform.sizeDelta / 2)) * scale;
        // if this being used on the right
        else
        {
            // The parent's x is taken as an offset from the right edge. For example, x -300, a
            // 200-wide pad and scale 2 give rowPos.x = -800, so on a 1920-wide screen the centre x
            // is 1120.
            Vector2 rowPos = new Vector2(parentRect.anchoredPosition.x - rectTransform.sizeDelta.x / 2, parentRect.anchoredPosition.y + rectTransform.sizeDelta.y / 2) * scale;
            centerPos = new Vector2(screenSize.x + rowPos.x, rowPos.y);
        }
        direction = DPadDirection.None;
    }

    public static float DeviceDiagonalSizeInInches()
    {
        // When Screen.dpi is 0 these divisions give infinity, and so does the result.
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));
        Debug.Log("Live - Getting device inches: " + diagonalInches);
        Debug.Log("DPI : " + Screen.dpi);
        Debug.Log("Height : " + Screen.height);
        return diagonalInches;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // if this action belongs to a DPad then ignore it, otherwise this Pad belongs to this OnPointerEnter action
        if (pointerId == -1)
        {
            SelectPointer(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // if this action belongs to this DPad then select a direction, otherwise ignore it
        if (eventData.pointerId == pointerId)
        {
            SelectDirection(eventData.position);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
		// giving up this dpad now, if the drag that ends is the one that holds it
        if (eventData.pointerId == pointerId)
        {
            pointerId = -1;
            ChangeDirection(DPadDirection.None);
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
		// if the drag action is not this then ignore it, otherwise give up this dpad
        if (!eventData.dragging && eventData.pointerId == pointerId)
        {
            // Leaving without a drag releases the pad. During a drag, OnEndDrag does that instead.
            pointerId = -1;
            ChangeDirection(DPadDirection.None);
        }
    }
    void ChangeDirection(DPadDirection dir)
    {
		// this is too change the direction then change the dpad sprite and invoke the OnDPadDirectionChanged
        if (direction != dir)
        {
            direction = dir;
            switch (direction)
            {
                case DPadDirection.None:
                    image.sprite = defaultSprite;
                    break;
                case DPadDirection.Up:
                    image.sprite = upSprite;
                    break;
                case DPadDirection.Right:
                    image.sprite = rightSprite;
                    break;
                case DPadDirection.Down:
                    image.sprite = downSprite;
                    break;
                case DPadDirection.Left:
                    image.sprite = leftSprite;
                    break;
                default:
                    image.sprite = defaultSprite;
                    break;
            }
            // Invoking an event with no subscribers would throw.
            if (OnDPadDirectionChanged != null)
            {
                OnDPadDirectionChanged(direction);
            }
        }
    }
    void SelectPointer(PointerEventData eventData)
    {
		/* this method is used to claim this dPad if:
		1. the dpad is not in a activate state
		2. the event position is more than "threshold" away from the center position */
        if (direction == DPadDirection.None && Vector2.Distance(centerPos, eventData.position) > threshold)
        {
            pointerId = eventData.pointerId;
            // Routing drag events to this pad lets a touch that slid in from elsewhere keep
            // steering it.
            eventData.pointerDrag = gameObject;
            SelectDirection(eventData.position);
        }
    }

    void SelectDirection(Vector2 pos)
    {
        // this function calculates the next direction and passes it to the ChangingDirection method
        var distance = Vector2.Distance(pos, centerPos);
        // if the distance between the pointer position and dPad center position is bigger than the threshold then find the direction by normalizing the directional vector, otherwise no direction 
        if (distance > threshold)
        {
            // normalize the directional vector
            Vector2 normal = (pos - centerPos).normalized;

            // On a unit vector, |x| < 0.6 is the tighter bound, so each direction covers about
            // 36.9 degrees either side of its axis. For example, (0.5, 0.866) is Up, while the
            // diagonal (0.707, 0.707) falls through to None.
            if (normal.y > 0.7f && normal.x > -0.6f && normal.x < 0.6f)
            {
                ChangeDirection(DPadDirection.Up);
            }
            else if (normal.y < -0.7f && normal.x > -0.6f && normal.x < 0.6f)
            {
                ChangeDirection(DPadDirection.Down);
            }
            else if (normal.x > 0.7f && normal.y > -0.6f && normal.y < 0.6f)
            {
                ChangeDirection(DPadDirection.Right);
            }
            else if (normal.x < -0.7f && normal.y > -0.6f && normal.y < 0.6f)
            {
                ChangeDirection(DPadDirection.Left);
            }
            else
            {
                ChangeDirection(DPadDirection.None);
            }
        }
        else
        {
            ChangeDirection(DPadDirection.None);
        }
    }
}
