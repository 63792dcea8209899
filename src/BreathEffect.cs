/*
 * A status effect whose icon text shows the remaining breath rounded up to whole seconds, so 4.2
 * shows "5s". The string is rebuilt only when that whole number changes.
 */
using UnityEngine;


namespace GrindstoneSkills
{
    public class BreathEffect : StatusEffect
    {
        public float Left;
        private int lastSeconds = -1;
        private string text = "";


        public override string GetIconText()
        {
            var whole = Mathf.CeilToInt(Left);
            if (whole == lastSeconds)
            {
                return text;
            }

            lastSeconds = whole;
            text = whole + "s";
            return text;
        }
    }
}
