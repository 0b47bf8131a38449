/*
 * Base for UI screens and popups. It finds a screen's object under a parent by name and caches the
 * screen's buttons, text boxes, images and other objects by name, so subclasses can update them by
 * string. SetupScreen must run first, because it creates the caches that every other method reads.
 * Button clicks are routed by name through one listener per registration, which looks up the
 * stored handler, calls it and requests a click sound. For popups, showing or hiding also
 * announces the change, and showing plays a popup sound. Destroy empties the caches and removes
 * the click listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;

public class ScreenControllerBase : GameComponentBase
{
    public GameObject ScreenRootGO { get; private set; }
    public GameObject ScreenParentGO { get; private set; }
    public GameObject ScreenGO { get; private set; }
    public string ScreenName { get; private set; }
    public bool IsPopup { get; private set; }

    public bool IsVisible
    {
        get
        {
            // False when no screen object was found. activeSelf ignores parents, so a screen can
            // report visible while an inactive parent keeps it off screen.
            return ScreenGO != null && ScreenGO.activeSelf;
        }
    }
    protected Dictionary<string, Button> buttonDictionary;
    protected Dictionary<string, Text> textBoxDictionary;
    protected Dictionary<string, Image> imageDictionary;
    protected Dictionary<string, GameObject> gameObjectDictionary;
    /// <summary>
    /// Keyed by the button's object rather than its name. A click goes from name to button to
    /// object to handler, and Destroy walks these keys to remove listeners.
    /// </summary>
    private Dictionary<GameObject, UnityEngine.Events.UnityAction> buttonHandlers;

    private const string BUTTON_TEXT_NAME = "Text";

    public void SetupScreen(GameObject screenParentGO, GameObject screenRootGO, string screenName, bool isPopup, bool show)
    {
        IsPopup = isPopup;
        buttonDictionary = new Dictionary<string, Button>();
        textBoxDictionary = new Dictionary<string, Text>();
        imageDictionary = new Dictionary<string, Image>();
        gameObjectDictionary = new Dictionary<string, GameObject>();
        buttonHandlers = new Dictionary<GameObject, UnityEngine.Events.UnityAction>();

        ScreenRootGO = screenRootGO;
        ScreenParentGO = screenParentGO;
        ScreenName = screenName;
        // Found by name under the parent; every later lookup by name searches beneath this object.
        ScreenGO = Utils.FindGameObject(screenParentGO, screenName);

        // Sets the initial state directly rather than through Show, so no popup event or sound
        // fires during setup.
        ScreenGO.SetActive(show);
    }

    public virtual void Show(bool show)
    {
        ScreenGO.SetActive(show);

        if (IsPopup)
        {
            // Sent on both show and hide, with this screen and the new state as arguments.
            Context.Me.EventManager.SendEvent(EventId.UIPopupShownOrHidden, this, show);

            if (show)
                Context.Me.EventManager.SendEvent(EventId.PlaySFX, null, "UIPopup");
        }
    }

    public void AddButtonHandler(string buttonName, UnityEngine.Events.UnityAction buttonHandler)
    {

        GameObject buttonGO = Utils.FindGameObject(ScreenGO, buttonName);
        // The listener captures the name, not the handler, so each click resolves its handler
        // through the dictionaries when it fires.
        buttonGO.GetComponent<Button>()
            .onClick.AddListener(() => { OnButtonClicked(buttonName); });

        // Registering the same object again keeps its first handler, although another listener is
        // still added above.
        if (!buttonHandlers.ContainsKey(buttonGO))
        {
            buttonHandlers.Add(buttonGO, buttonHandler);
        }

        if (!buttonDictionary.ContainsKey(buttonName))
        {
            buttonDictionary.Add(buttonName, buttonGO.GetComponent<Button>());
        }
        else
        {
            // A repeated name keeps its first button; the only trace of the second registration is
            // this error log.
            Debug.LogErrorFormat("Duplicate button found: {0}", buttonName);
        }
    }

    private void OnButtonClicked(string buttonName)
    {
        if (buttonDictionary.ContainsKey(buttonName))
        {
            GameObject buttonClickedGo = buttonDictionary[buttonName].gameObject;
            if (buttonHandlers.ContainsKey(buttonClickedGo))
            {
                var handler = buttonHandlers[buttonClickedGo];
                // The handler runs before the click sound is requested; a name with no stored
                // handler plays no sound.
                handler();

                Context.Me.EventManager.SendEvent(EventId.PlaySFX, null, "UIButtonClick");
            }
        }
    }

    public void RegisterTextBox(string textBoxName)
    {
        // Searches from the screen object; the overload below can find a text box under any other
        // parent.
        RegisterTextBox(textBoxName, this.ScreenGO);
    }
    public void RegisterTextBox(string textBoxName, GameObject parentGO)
    {
        GameObject subGO = Utils.FindGameObject(parentGO, textBoxName);
        // The first registration wins: a repeated name keeps the earlier Text, even if the new one
        // was found under a different parent.
        if (!textBoxDictionary.ContainsKey(textBoxName))
        {
            textBoxDictionary.Add(textBoxName, subGO.GetComponent<Text>());
        }
    }

    public void RegisterImage(string imageName)
    {

        GameObject imageGO = Utils.FindGameObject(ScreenGO, imageName);
        if (!imageDictionary.ContainsKey(imageName))
        {
            imageDictionary.Add(imageName, imageGO.GetComponent<Image>());
        }
    }

    public GameObject RegisterGameObject(string goName)
    {
        GameObject namedGO = Utils.FindGameObject(ScreenGO, goName);
        if (!gameObjectDictionary.ContainsKey(goName))
            gameObjectDictionary.Add(goName, namedGO);

        return namedGO;
    }

    public Text SetText(string textBoxName, string text)
    {
        Text textBox = null;
        // Unregistered names are skipped and return null, so callers can test the result to see
        // whether anything was written.
        if (textBoxDictionary.ContainsKey(textBoxName))
        {
            textBox = textBoxDictionary[textBoxName];
            textBox.text = text;
        }

        return textBox;
    }

    public void SetImageFillAmount(string imageName, float amount)
    {

        Image image = null;
        if (imageDictionary.ContainsKey(imageName))
        {

            image = imageDictionary[imageName];
            image.fillAmount = amount;
        }
    }

    public void SetImageColor(string imageName, Color color)
    {

        Image image = null;
        if (imageDictionary.ContainsKey(imageName))
        {

            image = imageDictionary[imageName];
            image.color = color;
        }
    }

    public void ShowButton(string buttonName, bool show)
    {
        if (buttonDictionary.ContainsKey(buttonName))
        {

            Button button = buttonDictionary[buttonName];
            if (button != null)
            {
                button.gameObject.SetActive(show);
            }
        }
    }

    public GameObject GetButtonGO(string buttonName)
    {
        GameObject gObj = null;
        if (buttonDictionary.ContainsKey(buttonName))
        {

            Button button = buttonDictionary[buttonName];
            if (button != null)
            {
                gObj = button.gameObject;
            }
        }

        return gObj;
    }

    public void SetButtonText(string buttonName, string strText)
    {
        if (buttonDictionary.ContainsKey(buttonName))
        {
            SetButtonText(buttonDictionary[buttonName], strText);
        }
    }

    public void SetButtonEnabled(string buttonName, bool enabled)
    {
        if (buttonDictionary.ContainsKey(buttonName))
        {
            Button button = buttonDictionary[buttonName];
            if (button != null)
            {
                // Only the Button component is switched off and the object stays visible, unlike
                // ShowButton, which deactivates the whole object.
                button.enabled = enabled;
            }
        }
    }

    public void SetButtonText(Button button, string strText)
    {

        if (button != null)
        {

            // The label must be a child object named by BUTTON_TEXT_NAME; a null object or a
            // missing Text component leaves the label unchanged.
            GameObject textBoxGO = Utils.FindGameObject(button.gameObject, BUTTON_TEXT_NAME);
            if (textBoxGO != null)
            {
                Text txtUI = textBoxGO.GetComponent<Text>();
                if (txtUI != null)
                {
                    txtUI.text = strText;
                }
            }
        }

    }

    public void TriggerAnimation(string triggerId, UIBehaviour element)
    {
        if (element == null) return;

        Animator anim = element.gameObject.GetComponent<Animator>();
        if (anim != null)
        {
            // The element is activated before the trigger is set so its Animator can act on it,
            // and it is left active afterwards.
            if (!element.gameObject.activeSelf)
            {
                element.gameObject.SetActive(true);
            }

            anim.SetTrigger(triggerId);
        }
    }

    public void ResetTrigger(string triggerId, UIBehaviour element)
    {
        if (element == null) return;

        Animator anim = element.gameObject.GetComponent<Animator>();
        if (anim != null)
        {
            if (!element.gameObject.activeSelf)
            {
                element.gameObject.SetActive(true);
            }
            // Activates the element just as TriggerAnimation does, even though it only clears the
            // trigger.
            anim.ResetTrigger(triggerId);
        }
    }

    public override void Destroy()
    {
        // Fresh empty caches replace the old ones, so later lookups by name find nothing instead
        // of returning stale entries.
        buttonDictionary = new Dictionary<string, Button>();
        textBoxDictionary = new Dictionary<string, Text>();
        imageDictionary = new Dictionary<string, Image>();
        gameObjectDictionary = new Dictionary<string, GameObject>();

        foreach (var buttonHandler in buttonHandlers)
        {
            // Removes the name-routing listeners added in AddButtonHandler, so these buttons stop
            // calling into this controller.
            buttonHandler.Key.GetComponent<Button>().onClick.RemoveAllListeners();
        }

        buttonHandlers = new Dictionary<GameObject, UnityEngine.Events.UnityAction>();
    }
}
