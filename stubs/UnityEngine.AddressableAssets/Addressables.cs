// Stand-in for Unity's Addressables package: assets and scenes looked up by key in a catalog the host fills.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID;
        public AssetReference() { }
        public AssetReference(string guid) { m_AssetGUID = guid; }
        public virtual object RuntimeKey => m_AssetGUID;
    }

    public static class Addressables
    {
        static readonly Dictionary<object, object> assets = new Dictionary<object, object>();
        static readonly Dictionary<object, SceneInstance> scenes = new Dictionary<object, SceneInstance>();
        static Addressables() { EngineHost.Resetting += () => { assets.Clear(); scenes.Clear(); }; }

        static object Key(object key) => key is AssetReference r ? r.RuntimeKey : key;

        public static void RegisterAsset(object key, object asset) => assets[Key(key)] = asset; // host-side
        public static void RegisterScene(object key, string sceneName, Action build) => scenes[Key(key)] = new SceneInstance(sceneName, build); // host-side

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            object asset = null;
            bool found = Key(key) != null && assets.TryGetValue(Key(key), out asset) && asset is T;
            return new AsyncOperationHandle<T>(new AsyncOp(found, asset));
        }

        /// <summary>
        /// In this stub loadMode must be Single or the call throws, and activateOnLoad and priority
        /// are ignored: the scene is built only when the caller runs ActivateAsync on the result.
        /// Addressables, by contrast, also loads scenes additively and activates a scene by itself
        /// when activateOnLoad is true.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            if (loadMode != LoadSceneMode.Single) throw new NotSupportedException("only single scene loads are supported");
            SceneInstance scene = default;
            bool found = Key(key) != null && scenes.TryGetValue(Key(key), out scene);
            return new AsyncOperationHandle<SceneInstance>(new AsyncOp(found, scene));
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    // Shared state of a load: it finishes on the frame after the one it started in.
    internal sealed class AsyncOp
    {
        readonly int startFrame = Time.frameCount;
        internal readonly bool succeeded;
        internal readonly object result;
        internal AsyncOp(bool succeeded, object result) { this.succeeded = succeeded; this.result = succeeded ? result : null; }
        internal bool Done => Time.frameCount > startFrame;
    }

    public struct AsyncOperationHandle<T> : IEnumerator
    {
        readonly AsyncOp op;
        internal AsyncOperationHandle(AsyncOp op) { this.op = op; }

        public bool IsValid() => op != null;
        internal bool IsDone => op != null && op.Done;
        /// <summary>
        /// Here PercentComplete jumps from 0 to 1 when the load finishes, while Addressables
        /// reports the progress in between.
        /// </summary>
        public float PercentComplete => IsDone ? 1f : 0f;
        public AsyncOperationStatus Status => !IsDone ? AsyncOperationStatus.None : op.succeeded ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
        public T Result => Status == AsyncOperationStatus.Succeeded ? (T)op.result : default;

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        readonly string sceneName;
        readonly Action build;
        internal SceneInstance(string sceneName, Action build) { this.sceneName = sceneName; this.build = build; }

        // Loading happens when the returned operation runs: the old scene's objects go, the host's builder makes the new one.
        public AsyncOperation ActivateAsync()
        {
            string name = sceneName;
            Action builder = build;
            return new AsyncOperation(() => SceneManager.LoadSceneInternal(name, builder));
        }
    }
}
