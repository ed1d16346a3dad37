/*
 * Finishes a deferred UI download by handing a downloaded prefab's component to a placeholder
 * FakeBehaviour. SetStartSetting must run first to record the placeholder, the entry-point
 * parameters and the namespace and type name. DownloadCallback resolves that type in
 * Assembly-CSharp and fetches it from the downloaded object. If the placeholder's FakeInstance is
 * no longer downloading, it reruns the entry point and destroys the new copy. Otherwise it points
 * FakeInstance at the downloaded component, runs its entry point, marks it as the correct prefab
 * and destroys the placeholder's object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace OBDATEC
{
    public class FakeDownloadInstance
    {
        private const string _dot = ".";
        private const string _assemblyName = "Assembly-CSharp";

        private string _nameSpace;
        private string _typeName;
        private Queue _functionParams;
        
        /// <summary>
        /// The callback works on the FakeBehaviour held in this object's FakeInstance property, not
        /// on this object directly.
        /// </summary>
        private FakeBehaviour _startInstance;

        public FakeDownloadInstance()
        {
    	
        }
        /// <summary>
        /// fake instance 必須定義好下次得啟用數值
        /// </summary>
        /// <param name="startInstance"></param>
        /// <param name="functionParams"></param>
        /// <param name="nameSpace"></param>
        /// <param name="typeName"></param>
        public void SetStartSetting(FakeBehaviour startInstance, Queue functionParams, string nameSpace, string typeName)
        {
            _startInstance = startInstance;
            _functionParams = functionParams;
            _nameSpace = nameSpace;
            _typeName = typeName;
        }
        /// <summary>
        /// nameSpace = "OBDATEC"
        /// typeName = "TemporaryTeamUI"
        /// </summary>
        public void DownloadCallback(GameObject downloadItem, List<object> listParams)
        {
            if (downloadItem == null)
            {
                Debug.LogError("[FakeDownloadInstance.DownloadCallback] downloadItem is null");  
                return;
            }
            // For example, "OBDATEC" and "TemporaryTeamUI" give "OBDATEC.TemporaryTeamUI",
            // looked up in Assembly-CSharp.
            string type = _nameSpace + _dot + _typeName;
            System.Type getType = UnityEngine.Types.GetType(type, _assemblyName);
            if (getType == null)
            {
                Debug.LogError("[FakeDownloadInstance.DownloadCallback] can not find type [" + type + "] in [" + _assemblyName + "]");
                return;
            }

            Component component = downloadItem.GetComponent(getType);
            if (component == null)
            {
                Debug.LogError("[FakeDownloadInstance.DownloadCallback] downloadItem not contain [" + getType + "] component");
                return;
            }

            FakeBehaviour fakeInstance = _startInstance.FakeInstance as FakeBehaviour;

            // The instance is already in place, so only the entry point runs again and the
            // duplicate download is discarded.
            if (!fakeInstance.IsDownloadingFake)
            {
                Debug.Log("[FakeDownloadInstance.DownloadCallback] Instance [" + getType + "] already download");
                fakeInstance.ExecuteEntryPoint(_functionParams);
                Object.Destroy(component.gameObject);
                return;
            }

            // 執行下載物件的開始點
            GameObject downloadItemObject = fakeInstance.gameObject;
            // The placeholder's object is captured before FakeInstance is reassigned, so the later
            // Destroy removes the placeholder and not the downloaded UI.
            fakeInstance.FakeInstance = component as MonoBehaviour;
            fakeInstance.ExecuteEntryPoint(_functionParams);
            FakeBehaviour correctInstance = fakeInstance.FakeInstance as FakeBehaviour;
            // With this flag set, FakeBehaviour.OnDestroy calls ReleaseCorrectInstance for this
            // instance when IsDownloadingFake is false.
            correctInstance.IsDownloadCorrectPrefab = true;
            Object.Destroy(downloadItemObject);

            Debug.Log("[FakeDownloadInstance.DownloadCallback] Instance [" + getType + "] download finished");
        }
    }
}
