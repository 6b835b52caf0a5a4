/*
 * A button holds one of four states, and SetState is the only way to change it. When a button
 * receives OnClick, it runs its onClick delegates in order unless its state is Disabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brarator.Unity.SBUI
{
    public class SBUIButtonComponent : MonoBehaviour
    {
        public enum State
        {
            Normal,
            Hover,
            Pressed,
            Disabled
        }

        public State state { get; private set; }

        public void SetState(State newState)
        {
            state = newState;
        }
    }

    /// <summary>
    /// Runs onClick when clicked, unless disabled.
    /// </summary>
    public class SBUIButton : SBUIButtonComponent
    {
        public List<EventDelegate> onClick = new List<EventDelegate>();

        protected void OnClick()
        {
            if (state != State.Disabled)
            {
                EventDelegate.Execute(onClick);
            }
        }
    }
}
