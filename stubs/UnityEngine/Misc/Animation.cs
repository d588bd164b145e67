// Stand-in for the Unity engine: Animator (parameters as state), Animation, RuntimeAnimatorController.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips => new AnimationClip[0]; }
    public class AnimatorOverrideController : RuntimeAnimatorController { }
    public sealed class AnimationClip : Object { public float length { get; set; } public float frameRate { get; set; } = 60; public bool legacy { get; set; } public WrapMode wrapMode { get; set; } }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public int shortNameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public bool loop { get; internal set; }
        public bool IsName(string name) => false;
        public bool IsTag(string tag) => false;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool isInitialized => runtimeAnimatorController != null;
        public bool hasBoundPlayables => false;
        public int layerCount => 1;
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public static int StringToHash(string name) { unchecked { int h = 0; foreach (var c in name) h = h * 31 + c; return h; } }
        static readonly Dictionary<int, string> s_Hashes = new Dictionary<int, string>();
        static string N(int id) => s_Hashes.TryGetValue(id, out var n) ? n : "#" + id;
        T Get<T>(string n) => m_Params.TryGetValue(n, out var v) && v is T t ? t : default(T);
        public void SetBool(string name, bool value) { m_Params[name] = value; }
        public void SetBool(int id, bool value) { SetBool(N(id), value); }
        public bool GetBool(string name) => Get<bool>(name);
        public bool GetBool(int id) => GetBool(N(id));
        public void SetFloat(string name, float value) { m_Params[name] = value; }
        public void SetFloat(int id, float value) { SetFloat(N(id), value); }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public float GetFloat(string name) => Get<float>(name);
        public float GetFloat(int id) => GetFloat(N(id));
        public void SetInteger(string name, int value) { m_Params[name] = value; }
        public void SetInteger(int id, int value) { SetInteger(N(id), value); }
        public int GetInteger(string name) => Get<int>(name);
        public void SetTrigger(string name) { m_Params[name] = true; }
        public void SetTrigger(int id) { SetTrigger(N(id)); }
        public void ResetTrigger(string name) { m_Params.Remove(name); }
        public void ResetTrigger(int id) { ResetTrigger(N(id)); }
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) { }
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { normalizedTime = 1, speed = 1 };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
        public bool IsInTransition(int layerIndex) => false;
        public void Rebind() { }
        public void Update(float deltaTime) { }
        public void SetLayerWeight(int layerIndex, float weight) { }
        public float GetLayerWeight(int layerIndex) => 1f;
    }

    public sealed class Animation : Behaviour, System.Collections.IEnumerable
    {
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = clip != null; return isPlaying; }
        public bool Play(string animation) { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
        public void Stop(string name) { isPlaying = false; }
        public bool IsPlaying(string name) => isPlaying;
        public void CrossFade(string animation, float fadeLength = 0.3f) { isPlaying = true; }
        public System.Collections.IEnumerator GetEnumerator() { yield break; }
    }
}
