// The device of Landix's start: runs one device command (keys, clicks, toggles, typing, swipes, the D-pad,
// touches, waiting, pause/resume, push notifications, the rate dialog, an online bot) and returns what it printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using SecretIO;
using UnityEngine;
using UnityEngine.UI;

public static class DeviceCommands
{
    public static bool Quitted;

    public static string Execute(string line)
    {
        TextWriter old = Console.Out;
        StringWriter buffer = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(buffer));
        try { Run((line ?? "").Trim()); }
        catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        finally { Console.Out.Flush(); Console.SetOut(old); }
        return buffer.ToString();
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Frame();
    }

    static void Run(string line)
    {
        if (line.Length == 0 || line.StartsWith("#")) return;
        string[] p = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        string cmd = p[0].ToLowerInvariant();
        string a = p.Length > 1 ? p[1] : null;
        string rest = p.Length > 2 ? p[2] : null;
        switch (cmd)
        {
            case "key":
                KeyCode key;
                if (a == null || !Enum.TryParse(a, true, out key)) { Console.WriteLine("unknown key: " + a); return; }
                Device.PressKey(key);
                Frames(3);
                break;
            case "click":
                GameObject target = Find(line.Substring(line.IndexOf(' ') + 1).Trim());
                if (target == null) { Console.WriteLine("no object on screen: " + line.Substring(line.IndexOf(' ') + 1).Trim()); return; }
                Device.Click(target);
                Frames(2);
                break;
            case "toggle":
                Toggle toggle = Get<Toggle>(a);
                if (toggle == null) return;
                if (rest != "on" && rest != "off") { Console.WriteLine("usage: toggle NAME on|off"); return; }
                if (!toggle.IsInteractable()) { Console.WriteLine("not interactable: " + a); return; }
                toggle.isOn = rest == "on";
                Frames(2);
                break;
            case "slide":
                Slider slider = Get<Slider>(a);
                float to;
                if (slider == null) return;
                if (rest == null || !float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out to)) { Console.WriteLine("usage: slide NAME VALUE"); return; }
                slider.value = to;
                Frames(1);
                break;
            case "type":
                InputField field = Get<InputField>(a);
                if (field == null) return;
                field.text = rest ?? "";
                field.onEndEdit.Invoke(field.text);
                Frames(1);
                break;
            case "swipe":
                Vector2 dir;
                if (!Direction(a, out dir)) return;
                Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
                Device.Swipe(centre, centre + dir * (Screen.height / 4f), 6);
                Frames(2);
                break;
            case "dpad":
                DPad(a);
                break;
            case "touch":
                float x, y;
                if (a == null || rest == null || !float.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    || !float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out y)) { Console.WriteLine("usage: touch X Y"); return; }
                Device.TouchBegin(new Vector2(x, y));
                Frames(1);
                Device.TouchEnd(new Vector2(x, y));
                Frames(1);
                break;
            case "wait":
                float s;
                if (a == null || !float.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out s)) { Console.WriteLine("usage: wait SECONDS"); return; }
                Engine.Run(s);
                break;
            case "show":
                Show();
                break;
            case "answer":
                MNDialogResult result;
                if (a == null || !Enum.TryParse(a, true, out result)) { Console.WriteLine("usage: answer RATED|REMIND|DECLINED"); return; }
                MobileNativeRateUs.Answer(result);
                Frames(1);
                break;
            case "notify":
                OneSignal.DeliverNotification(line.Substring(line.IndexOf(' ') + 1).Trim());
                Frames(1);
                OneSignal.OpenNotification();
                Frames(1);
                break;
            case "pause":
                Device.Pause();
                Frames(1);
                break;
            case "resume":
                Device.Resume();
                Frames(2);
                break;
            case "bot":
                // The bot steers by the player's online grid, which exists once the server has sent its info.
                if (MultiplayerGridManager.instance == null || MultiplayerGridManager.instance.gridCells == null)
                { Console.WriteLine("no online grid yet: play an online round first"); return; }
                GameObject bot = new GameObject("Bot");
                bot.SetActive(false);
                bot.AddComponent<SpriteRenderer>();
                MultiplayerAI ai = bot.AddComponent<MultiplayerAI>();
                ai.areaSize = Values.instance.AreaSize;
                bot.SetActive(true);
                Frames(1);
                Console.WriteLine("bot added");
                break;
            case "quit":
                Device.Quit();
                Quitted = true;
                break;
            default:
                Console.WriteLine("unknown command: " + cmd);
                break;
        }
    }

    static bool Direction(string name, out Vector2 dir)
    {
        switch ((name ?? "").ToLowerInvariant())
        {
            case "up": dir = Vector2.up; return true;
            case "down": dir = Vector2.down; return true;
            case "left": dir = Vector2.left; return true;
            case "right": dir = Vector2.right; return true;
        }
        dir = Vector2.zero;
        Console.WriteLine("direction must be up, down, left or right");
        return false;
    }

    // The on-screen D-pad: the pointer enters it away from its centre towards DIR, drags there, then lets go.
    static void DPad(string name)
    {
        Vector2 dir;
        if (!Direction(name, out dir)) return;
        Frames(1); // a pad shown this frame gets its Start first
        JoystickDPad pad = null;
        foreach (GameObject go in Active())
            if (go.GetComponent<JoystickDPad>() != null) { pad = go.GetComponent<JoystickDPad>(); break; }
        if (pad == null) { Console.WriteLine("no active D-pad"); return; }
        RectTransform rt = (RectTransform)pad.transform, parent = (RectTransform)rt.parent;
        float scale = Screen.height / pad.canvas.GetComponent<CanvasScaler>().referenceResolution.y;
        Vector2 centre = pad.isLeft
            ? (parent.anchoredPosition + rt.sizeDelta / 2) * scale
            : new Vector2(Screen.width + (parent.anchoredPosition.x - rt.sizeDelta.x / 2) * scale, (parent.anchoredPosition.y + rt.sizeDelta.y / 2) * scale);
        Vector2 pos = centre + dir * Math.Max(pad.threshold * 2, rt.sizeDelta.x * 0.4f * scale);
        Device.PointerEnter(pad.gameObject, pos);
        Frames(1);
        Device.PointerDrag(pad.gameObject, pos);
        Frames(1);
        Device.PointerUp(pad.gameObject, pos);
        Frames(1);
    }

    static T Get<T>(string name) where T : Component
    {
        GameObject go = Find(name);
        T c = go != null ? go.GetComponent<T>() : null;
        if (c == null) Console.WriteLine("no " + typeof(T).Name + " on screen: " + name);
        return c;
    }

    // Active objects in hierarchy order.
    static List<GameObject> Active()
    {
        List<GameObject> list = new List<GameObject>();
        foreach (GameObject go in Engine.AllObjects)
            if (go != null && go.transform.parent == null) Walk(go.transform, list);
        return list;
    }

    static void Walk(Transform t, List<GameObject> list)
    {
        if (!t.gameObject.activeSelf) return;
        list.Add(t.gameObject);
        for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), list);
    }

    // NAME, or NAME#k for the k-th (from 0) object of that name on screen; failing a name, the button on screen
    // showing the sprite NAME (e.g. a skin in the shop). Objects of hidden screens and closed popups are not found.
    public static GameObject Find(string name)
    {
        int k = 0, hash = name.LastIndexOf('#');
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out k)) name = name.Substring(0, hash);
        List<GameObject> active = Active().FindAll(go => Visible(go.transform));
        foreach (GameObject go in active)
            if (go.name == name && k-- == 0) return go;
        foreach (GameObject go in active)
        {
            Image img = go.GetComponent<Image>();
            if (go.GetComponent<Button>() != null && img != null && img.sprite != null && img.sprite.name == name) return go;
        }
        return null;
    }

    // A UI object is on screen unless a screen above it is hidden or a popup above it is closed.
    static bool Visible(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            UIScreen screen = t.GetComponent<UIScreen>();
            if (screen != null && !screen.isSelected) return false;
            Popup popup = t.GetComponent<Popup>();
            if (popup != null && (popup.animatorInfo == null || !popup.animatorInfo.isShowed)) return false;
        }
        return true;
    }

    static void Show()
    {
        StringBuilder sb = new StringBuilder();
        UIScreenController screens = UIScreenController.instance;
        sb.Append("screen: ").AppendLine(screens != null ? screens.CurrentScreenType.ToString() : "none");
        PopupController popups = PopupController.instance;
        sb.Append("popup: ").AppendLine(popups != null && popups.IsPopupOpen ? popups.CurrentPopupType.ToString() : "none");
        foreach (GameObject go in Active())
        {
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text) && Visible(go.transform))
                sb.Append(go.name).Append(": ").AppendLine(text.text.Replace("\n", " "));
        }
        lock (GUI.Labels)
            foreach (string label in GUI.Labels) sb.Append("gui: ").AppendLine(label);
        Console.Write(sb.ToString());
    }
}
