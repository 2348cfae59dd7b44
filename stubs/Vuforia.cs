// Stand-in for the Vuforia SDK: VuforiaBehaviour keeps the licence key that it is given, and
// CloudRecoBehaviour holds its keys, its CloudRecoEnabled switch and its event handlers. The host
// shows it a target by name (ShowTarget), which reaches the handlers only while scanning is on.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public class VuforiaBehaviour : MonoBehaviour
    {
        public string AppLicenseKey { get; private set; }
        public void SetAppLicenseKey(string appLicenseKey) { AppLicenseKey = appLicenseKey; }
    }

    public class TargetFinder
    {
        public struct TargetSearchResult
        {
            public string TargetName;
        }
    }

    public interface ICloudRecoEventHandler
    {
        void OnNewSearchResult(TargetFinder.TargetSearchResult targetSearchResult);
    }

    public class CloudRecoBehaviour : MonoBehaviour
    {
        public string AccessKey;
        public string SecretKey;
        public bool CloudRecoEnabled;
        private readonly List<ICloudRecoEventHandler> handlers = new List<ICloudRecoEventHandler>();

        public void RegisterEventHandler(ICloudRecoEventHandler eventHandler) { handlers.Add(eventHandler); }

        /// <summary>The host's part: the camera sees the target of that name.</summary>
        public void ShowTarget(string targetName)
        {
            if (!CloudRecoEnabled) return;
            foreach (ICloudRecoEventHandler handler in handlers.ToArray())
                handler.OnNewSearchResult(new TargetFinder.TargetSearchResult { TargetName = targetName });
        }
    }
}
