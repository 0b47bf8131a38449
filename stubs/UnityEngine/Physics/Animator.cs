// Stand-in for UnityEngine.Animator (Unity engine): keeps its parameters; a trigger plays its clip's animation events, sent as OnAnimationEvent(name) to the scripts of the Animator's object.
// Clips are art and are not here; a view lists per trigger the events its clip raises and when (seconds after the trigger):
//   +Animator event.<Trigger>=<EventName>@<seconds>[;<EventName>@<seconds>...]
//   e.g. +Animator event.Attack="Attack@0.3"  event.CarryItem="Villager|Carry@0.5"
// A new trigger starts a new clip: the events still pending from the previous one are dropped, as when the state is left; so is disabling the Animator or its object.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        struct Cue { public string name; public float at; }

        Dictionary<string, List<Cue>> clips = new Dictionary<string, List<Cue>>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, int> ints = new Dictionary<string, int>();
        List<Cue> pending = new List<Cue>();
        float clipTime;

        internal override bool SetViewValue(string key, string value)
        {
            if (!key.StartsWith("event.")) return false;
            var cues = new List<Cue>();
            foreach (var part in value.Split(';'))
            {
                int at = part.LastIndexOf('@');
                float seconds;
                if (at <= 0 || !float.TryParse(part.Substring(at + 1).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return false;
                cues.Add(new Cue { name = part.Substring(0, at).Trim(), at = seconds });
            }
            cues.Sort((a, b) => a.at.CompareTo(b.at));
            clips[key.Substring(6)] = cues;
            return true;
        }

        public void SetTrigger(string name)
        {
            if (!isActiveAndEnabled) return;
            pending.Clear();
            clipTime = 0f;
            List<Cue> cues;
            if (clips.TryGetValue(name, out cues)) pending.AddRange(cues);
        }

        // Triggers are consumed at once by the clip they start, so there is never one left to reset.
        public void ResetTrigger(string name) { }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetInteger(string name, int value) { ints[name] = value; }

        void Update()
        {
            if (pending.Count == 0) return;
            clipTime += Time.deltaTime;
            while (pending.Count > 0 && pending[0].at <= clipTime)
            {
                var cue = pending[0];
                pending.RemoveAt(0);
                if (Physics.SendToScripts(gameObject, "OnAnimationEvent", cue.name) == 0)
                    Debug.LogError("AnimationEvent 'OnAnimationEvent' on animation '" + cue.name + "' has no receiver! Are you missing a component?");
                if (destroyed || !isActiveAndEnabled) break;
            }
        }

        void OnDisable() { pending.Clear(); }
    }
}
