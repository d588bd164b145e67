// Stand-in for the Unity engine (package com.unity.ugui): Dropdown. Options, value and caption as Unity keeps them;
// Show() builds the list through CreateDropdownList (one Toggle item per option) and a blocker, Hide() removes them through DestroyDropdownList / DestroyBlocker.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private RectTransform m_Template;
        [SerializeField] private Text m_CaptionText;
        [SerializeField] private Image m_CaptionImage;
        [SerializeField] private int m_Value;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        GameObject m_Dropdown, m_Blocker;

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public int value { get { return m_Value; } set { Set(value); } }

        void Set(int input, bool sendCallback = true)
        {
            if (input == m_Value || m_Options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_CaptionImage != null) m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            if (m_Template != null) m_Template.gameObject.SetActive(false);
        }
        protected override void Start() { base.Start(); RefreshShownValue(); }
        protected override void OnDisable() { Hide(); base.OnDisable(); }

        public void RefreshShownValue()
        {
            var data = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)] : new OptionData();
            if (m_CaptionText != null) m_CaptionText.text = data.text ?? "";
            if (m_CaptionImage != null) { m_CaptionImage.sprite = data.image; m_CaptionImage.enabled = data.image != null; }
        }

        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null) return;
            var canvases = GetComponentsInParent<Canvas>();
            Canvas rootCanvas = canvases.Length > 0 ? canvases[canvases.Length - 1] : null;

            // With no template, a bare "Dropdown List" object is created and the list still opens,
            // unlike Unity, whose Show logs an error and returns when the template is missing or
            // invalid.
            m_Dropdown = CreateDropdownList(m_Template != null ? m_Template.gameObject : null);
            m_Dropdown.name = "Dropdown List";
            m_Dropdown.transform.SetParent(m_Template != null ? m_Template.parent : transform, false);
            for (int i = 0; i < m_Options.Count; i++)
            {
                int index = i;
                var item = new GameObject("Item " + i + ": " + (m_Options[i].text ?? ""), typeof(RectTransform));
                item.transform.SetParent(m_Dropdown.transform, false);
                var toggle = item.AddComponent<Toggle>();
                toggle.SetIsOnWithoutNotify(i == m_Value);
                toggle.onValueChanged.AddListener(on => OnSelectItem(index));
            }
            m_Dropdown.SetActive(true);
            m_Blocker = CreateBlocker(rootCanvas);
        }

        void OnSelectItem(int index)
        {
            value = index;
            Hide();
        }

        protected virtual GameObject CreateBlocker(Canvas rootCanvas)
        {
            var blocker = new GameObject("Blocker", typeof(RectTransform));
            if (rootCanvas != null) blocker.transform.SetParent(rootCanvas.transform, false);
            blocker.AddComponent<Button>().onClick.AddListener(Hide);
            return blocker;
        }

        protected virtual void DestroyBlocker(GameObject blocker) { Destroy(blocker); }

        protected virtual GameObject CreateDropdownList(GameObject template)
        {
            return template != null ? Instantiate(template) : new GameObject("Dropdown List", typeof(RectTransform));
        }

        protected virtual void DestroyDropdownList(GameObject dropdownList) { Destroy(dropdownList); }

        public void Hide()
        {
            // The list and the blocker are destroyed at once, unlike Unity, which fades the list
            // out and destroys it after a short delay.
            if (m_Dropdown != null) { var list = m_Dropdown; m_Dropdown = null; DestroyDropdownList(list); }
            if (m_Blocker != null) { var blocker = m_Blocker; m_Blocker = null; DestroyBlocker(blocker); }
        }
    }
}
