/*
 * Key input device: each frame it asks its IKeyInputProcessor about every key name it watches and
 * passes down, hold and up (up is also a click) to the bound KeyInputReactions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalvaRio.CustomInput
{
    public class KeyInputDevice : InputDevice, IInputSource<KeyInputReaction>
    {
        [SerializeField]
        private List<string> keyNameList = new List<string>();

        private IKeyInputProcessor keyInputProcessor;
        private HashSet<KeyInputReaction> bindedReactionSet = new HashSet<KeyInputReaction>();

        /// <summary>
        /// Sets the processor that answers the key queries and, when given, the key names to watch.
        /// </summary>
        public void SetKeyInputProcessor(IKeyInputProcessor processor, params string[] keyNames)
        {
            keyInputProcessor = processor;
            if (keyNames.Length > 0)
            {
                keyNameList = new List<string>(keyNames);
            }
        }

        public void BindReaction(KeyInputReaction reaction)
        {
            BindReactionBase(reaction);
        }

        public void UnbindReaction(KeyInputReaction reaction)
        {
            UnbindReactionBase(reaction);
        }

        protected override HashSet<T> GetBindedReactionSet<T>()
        {
            return bindedReactionSet as HashSet<T>;
        }

        protected override void ClearAllReaction()
        {
            ClearBindedReaction<KeyInputReaction>();
        }

        protected override void RefreshAllReaction()
        {
            RefreshBindedReaction<KeyInputReaction>();
        }

        private void Update()
        {
            if (keyInputProcessor == null)
            { return; }

            foreach (string keyName in keyNameList)
            {
                bool down = keyInputProcessor.GetKeyDown(keyName);
                bool hold = keyInputProcessor.GetKeyHold(keyName);
                bool up = keyInputProcessor.GetKeyUp(keyName);
                if (!down && !hold && !up)
                { continue; }

                foreach (KeyInputReaction reaction in bindedReactionSet.ToArray())
                {
                    if (reaction == null || !reaction.isActiveAndEnabled)
                    { continue; }
                    if (down)
                    { reaction.KeyDown(keyName); }
                    if (hold)
                    { reaction.KeyHold(keyName); }
                    if (up)
                    {
                        reaction.KeyUp(keyName);
                        reaction.KeyClick(keyName);
                    }
                }
            }
        }
    }
}
