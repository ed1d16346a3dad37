using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework;
using OBDATEC;
using OBDATEC.Common;

/// <summary>
/// Mob shader effect controller.
/// </summary>
public class MobShaderController : MonoBehaviour
{
    /// <summary>
    /// defined type for shader parameters setting method.
    /// </summary>
    public enum ShaderParaType
    {
        Int,
        Float,
        Color,
        Texture,
        Vector
    }

    /// <summary>
    /// Set of objects(3D model prefabs), Renders of those controll.
    /// </summary>
    public GameObject[] ModelRender;

    /// <summary>
    /// Key for the first snapshot, taken from the renderers' materials before any effect shader is
    /// applied. Every later InitShader call resets materials from this snapshot before switching
    /// shaders.
    /// </summary>
    private const string _nullShaderKey = "NULL";

    /// <summary>
    /// Texture names from ShaderData are appended to this root to form the asset path to load.
    /// </summary>
    private const string _textureUIResourceRoot = "ResourcesAB/ShaderTexture/";

    private const string _defaultShader = "WB_Model/Standard";

    /// <summary>
    /// Key of the active effect: shader name plus sub name. Null before the first InitShader call;
    /// "NULL" once every applied effect has been restored.
    /// </summary>
    private string _shaderName;

    /// <summary>
    /// One renderer array per entry of ModelRender, in the same order. The Set*Para methods write
    /// to these renderers only.
    /// </summary>
    private List<Renderer[]> _rdsList = new List<Renderer[]>();

    /// <summary>
    /// Key, then model, then renderer, then material copies. Each key holds the materials as they
    /// were while that key was active. "NULL" holds the untouched originals.
    /// </summary>
    private Dictionary<string, List<List<Material[]>>> _materialOrigDict = new Dictionary<string, List<List<Material[]>>>();

    /// <summary>
    /// Works as a stack of snapshot keys. RestoreShader on the active effect goes back to the last
    /// entry.
    /// </summary>
    private List<string> _shaderMameList = new List<string>();

    /// <summary>
    /// Init shader of models.
    /// </summary>
    /// <param name="shaderName">Shader name.</param>
    /// <param name="subName">Sub name.</param>
    public void InitShader(string shaderName, string subName = "")
    {
        // check Invalid value.
        if(string.IsNullOrEmpty(shaderName))
        {
            Debug.LogError("[MobShaderController.SetupShader] shaderName Is NullOrEmpty.");
            return;
        }

        // init shader name, materials ...
        if(_shaderName == null || _shaderName == _nullShaderKey)
        {
            // First use, or every effect has been restored: start a fresh history, so the
            // originals are captured again below.
            _shaderName = _nullShaderKey;
            _materialOrigDict.Clear();
            _materialOrigDict.Add(_shaderName, new List<List<Material[]>>());

            _shaderMameList.Clear();
            _shaderMameList.Add(_shaderName);
        }
        else
        {
            // The same name and sub name is already active, so renderers and snapshots stay as
            // they are.
            if(_shaderName.CompareTo(shaderName + subName) == 0)
            {
                // Nothing to do.
                return;
            }
            else
            {
                if(_materialOrigDict.ContainsKey(_shaderName))
                {
                    // Removing and re-adding moves an existing key to the end of the stack. Its
                    // old snapshots are cleared and captured again below.
                    _shaderMameList.Remove(_shaderName);
                    _materialOrigDict[_shaderName].Clear();
                    _shaderMameList.Add(_shaderName);
                }
                else
                {
                    _materialOrigDict.Add(_shaderName, new List<List<Material[]>>());
                    _shaderMameList.Add(_shaderName);
                }
            }
        }

        // Renderers are gathered again on every call, so later parameter calls reach only the
        // renderers found now.
        _rdsList.Clear();

        if(ModelRender == null)
        {
            Debug.LogError("[MobShaderController.InitShader] ModelRender is Null. gameObject.name: " + this.gameObject.name, this.gameObject);
            return;
        }

        /*** Set up render components for Shader effect. ***/

        // Run through models list.
        for(int modelIndex = 0; modelIndex < ModelRender.Length; modelIndex++)
        {
            // Copied into a list so entries can be removed while scanning.
            List<Renderer> tempList = new List<Renderer>(getChildsRds(ModelRender[modelIndex]));

            // Run through render components.
            for(int rdsIndex = 0; rdsIndex < tempList.Count; rdsIndex++)
            {
                // A renderer with no parent is logged and still kept in the list.
                if(tempList[rdsIndex].transform.parent == null)
                {
                    Debug.LogError("[MobShaderController.InitShader] rds index [" + rdsIndex + "] transform parent is null");
                    continue;
                }

                UIGetComponentTarget uiGCT = tempList[rdsIndex].transform.parent.GetComponent<UIGetComponentTarget>();
                if(uiGCT != null)
                {
                    // Renderers whose parent carries UIGetComponentTarget are left out of the
                    // effect. The index steps back so the element that moves into this slot is not
                    // skipped.
                    tempList.RemoveAt(rdsIndex);
                    rdsIndex--;
                }
            }

            // Added at position modelIndex, the same index used for the snapshot lists below.
            _rdsList.Add(tempList.ToArray());

            List<Material[]> origMeArrayList = new List<Material[]>();
            List<Material> tempMeList = new List<Material>();

            // Added before filling, so snapshot index modelIndex matches _rdsList index
            // modelIndex.
            _materialOrigDict[_shaderName].Add(origMeArrayList);
            // Run through render components.
            for(int rdsIndex = 0; rdsIndex < tempList.Count; rdsIndex++)
            {
                // Reused for each renderer. ToArray below hands out a fresh array, so clearing
                // here does not touch stored snapshots.
                tempMeList.Clear();
                
                // Run through materials of render components.
                for(int rdMaterial = 0; rdMaterial < tempList[rdsIndex].materials.Length; rdMaterial++)
                {
                    // create new shader objects for each render.
                    tempMeList.Add(new Material(tempList[rdsIndex].materials[rdMaterial].shader));

                    // A separate material per slot, so later shader and property changes on the
                    // live material leave the snapshot unchanged. The renderer's materials
                    // property gives per-renderer instances, not the shared assets.
                    tempMeList[rdMaterial].CopyPropertiesFromMaterial(tempList[rdsIndex].materials[rdMaterial]);
                }

                // Pads the list so slot rdsIndex exists. The next line then stores this renderer's
                // own array there.
                while(origMeArrayList.Count < (rdsIndex + 1))
                {
                    origMeArrayList.Add(tempMeList.ToArray());
                }
                origMeArrayList[rdsIndex] = tempMeList.ToArray();

                // Run through materials of render components.
                for(int rdMaterial = 0; rdMaterial < tempList[rdsIndex].materials.Length; rdMaterial++)
                {
                    // Restore origin shader.
                    if(_materialOrigDict.ContainsKey(_nullShaderKey))
                    {
                        // Resets shader and properties from the original snapshot first, so
                        // nothing from the previous effect carries into the new one. This indexing
                        // assumes the same model, renderer and material layout as when "NULL" was
                        // captured; otherwise it throws out of range.
                        tempList[rdsIndex].materials[rdMaterial].shader = _materialOrigDict[_nullShaderKey][modelIndex][rdsIndex][rdMaterial].shader;
                        tempList[rdsIndex].materials[rdMaterial].CopyPropertiesFromMaterial(_materialOrigDict[_nullShaderKey][modelIndex][rdsIndex][rdMaterial]);
                    } 

                    // Set Shader
                    tempList[rdsIndex].materials[rdMaterial].shader = Shader.Find(shaderName);
                }  
            }
        }

        /*** Yet Apply ***/

        _shaderName = shaderName + subName;
    }

    /// <summary>
    /// Init shader from data.
    /// </summary>
    /// <param name="shaderID">Shader identifier.</param>
    public void InitShaderFromData(int shaderID)
    {
        // check Invalid value.
        if(!BaseData<int, ShaderData>.Data.ContainsKey(shaderID))
        {
            // Unknown IDs change nothing.
            Debug.LogError("[MobShaderController.InitShaderFromData] invalid ShaderID in ShaderData. ShaderID: " + shaderID);
            return;
        }

        /*** Setup shader ***/

        ShaderData data = BaseData<int, ShaderData>.Data[shaderID];

        // The ID is used as sub name, so two rows with the same shader name still get separate
        // keys. RestoreShaderFromData builds the same key.
        InitShader(data.ShaderName, shaderID.ToString());

        // An empty name or "0" marks an unused slot. Parameters are set after InitShader, so they
        // land on the newly assigned shader.
        if(!string.IsNullOrEmpty(data.TextureName1) && data.TextureName1 != "0")
        {
            // Texture values are asset names. They load asynchronously, so textures arrive after
            // the other parameters and go to whatever renderers _rdsList holds at that moment.
            SetShaderPara(data.TextureName1, ShaderParaType.Texture, data.TextureValue1);
        }
        if (!string.IsNullOrEmpty(data.TextureName2) && data.TextureName2 != "0")
        {
            SetShaderPara(data.TextureName2, ShaderParaType.Texture, data.TextureValue2);
        }
        if (!string.IsNullOrEmpty(data.TextureName3) && data.TextureName3 != "0")
        {
            SetShaderPara(data.TextureName3, ShaderParaType.Texture, data.TextureValue3);
        }

        if(!string.IsNullOrEmpty(data.ColorName1) && data.ColorName1 != "0")
        {
            // Bad color codes arrive as transparent black (all channels 0).
            SetShaderPara(data.ColorName1, ShaderParaType.Color, hexStringToColor(data.ColorValue1));
        }
        if (!string.IsNullOrEmpty(data.ColorName2) && data.ColorName2 != "0")
        {
            SetShaderPara(data.ColorName2, ShaderParaType.Color, hexStringToColor(data.ColorValue2));
        }
        if (!string.IsNullOrEmpty(data.ColorName3) && data.ColorName3 != "0")
        {
            SetShaderPara(data.ColorName3, ShaderParaType.Color, hexStringToColor(data.ColorValue3));
        }

        if(!string.IsNullOrEmpty(data.IntName1) && data.IntName1 != "0")
        {
            SetShaderPara(data.IntName1, ShaderParaType.Int, data.IntValue1);
        }
        if (!string.IsNullOrEmpty(data.IntName2) && data.IntName2 != "0")
        {
            SetShaderPara(data.IntName2, ShaderParaType.Int, data.IntValue2);
        }
        if (!string.IsNullOrEmpty(data.IntName3) && data.IntName3 != "0")
        {
            SetShaderPara(data.IntName3, ShaderParaType.Int, data.IntValue3);
        }

        if(!string.IsNullOrEmpty(data.FloatName1) && data.FloatName1 != "0")
        {
            SetShaderPara(data.FloatName1, ShaderParaType.Float, data.FloatValue1);
        }
        if (!string.IsNullOrEmpty(data.FloatName2) && data.FloatName2 != "0")
        {
            SetShaderPara(data.FloatName2, ShaderParaType.Float, data.FloatValue2);
        }
        if (!string.IsNullOrEmpty(data.FloatName3) && data.FloatName3 != "0")
        {
            SetShaderPara(data.FloatName3, ShaderParaType.Float, data.FloatValue3);
        }

        if(!string.IsNullOrEmpty(data.VectorName1) && data.VectorName1 != "0")
        {
            SetShaderPara(data.VectorName1, ShaderParaType.Vector, new Vector4(data.VectorValueX1, data.VectorValueY1, data.VectorValueZ1, data.VectorValueW1));
        }
        if (!string.IsNullOrEmpty(data.VectorName2) && data.VectorName2 != "0")
        {
            SetShaderPara(data.VectorName2, ShaderParaType.Vector, new Vector4(data.VectorValueX2, data.VectorValueY2, data.VectorValueZ2, data.VectorValueW2));
        }
        if (!string.IsNullOrEmpty(data.VectorName3) && data.VectorName3 != "0")
        {
            SetShaderPara(data.VectorName3, ShaderParaType.Vector, new Vector4(data.VectorValueX3, data.VectorValueY3, data.VectorValueZ3, data.VectorValueW3));
        }
    }

    /// <summary>
    /// Sets the parameter.
    /// </summary>
    /// <param name="paraName">Parameter name.</param>
    /// <param name="paraType">Parameter type.</param>
    /// <param name="paraValue">Parameter value.</param>
    public void SetShaderPara(string paraName, ShaderParaType paraType, int paraValue)
    {
        // check Invalid value.
        if(string.IsNullOrEmpty(paraName))
        {
            Debug.LogError("[MobShaderController.SetShaderPara] paraName Is NullOrEmpty.");
            return;
        }

        /*** call setting method***/

        if(paraType == ShaderParaType.Int)
        {
            setIntPara(paraName, paraValue);
        }
        else
        {
            Debug.LogError("[MobShaderController.SetShaderPara] paraType is incompatible.");
            return;
        }
    }

    /// <summary>
    /// Sets the parameter.
    /// </summary>
    /// <param name="paraName">Parameter name.</param>
    /// <param name="paraType">Parameter type.</param>
    /// <param name="paraValue">Parameter value.</param>
    public void SetShaderPara(string paraName, ShaderParaType paraType, float paraValue)
    {
        // check Invalid value.
        if(string.IsNullOrEmpty(paraName))
        {
            Debug.LogError("[MobShaderController.SetShaderPara] paraName Is NullOrEmpty.");
            return;
        }

        /*** call setting method***/

        if(paraType == ShaderParaType.Float)
        {
            setFloatPara(paraName, paraValue);
        }
        else
        {
            Debug.LogError("[MobShaderController.SetShaderPara] paraType is incompatible.");
            return;
        }
    }

    /// <summary>
    /// Sets the parameter.
    /// </summary>
    /// <param name="paraName">Parameter name.</param>
    /// <param name="paraType">Parameter type.</param>
    /// <param name="paraValue">Parameter value.</param>
    public void SetShaderPara(string paraName, ShaderParaType paraType, Color paraValue)
    {
        // check Invalid value.
        if(string.IsNullOrEmpty(paraName))
        {
            Debug.LogError("[MobShaderController.SetShaderPara] paraName Is NullOrEmpty.");
            return;
        }

        /*** call setting method***/

        if(paraType == ShaderParaType.Color)
        {
            setColorPara(paraName, paraValue);
        }
        else
        {
            Debug.LogError("[MobShaderController.SetShaderPara] paraType is incompatible.");
            return;
        }
    }

    /// <summary>
    /// Sets the parameter.
    /// </summary>
    /// <param name="paraName">Parameter name.</param>
    /// <param name="paraType">Parameter type.</param>
    /// <param name="paraValue">Parameter value.</param>
    public void SetShaderPara(string paraName, ShaderParaType paraType, string paraValue)
    {
        // check Invalid value.
        if(string.IsNullOrEmpty(paraName))
        {
            Debug.LogError("[MobShaderController.SetShaderPara] paraName Is NullOrEmpty.");
            return;
        }

        /*** call setting method***/

        if(paraType == ShaderParaType.Texture)
        {
            // The string is a texture asset name. The texture is set in the load callback, not
            // before this call returns.
            StartCoroutine(_setShaderParaAsync(paraName, paraType, paraValue));
        }
        else
        {
            Debug.LogError("[MobShaderController.SetShaderPara] paraType is incompatible.");
            return;
        }
    }

    /// <summary>
    /// Sets the parameter.
    /// </summary>
    /// <param name="paraName">Parameter name.</param>
    /// <param name="paraType">Parameter type.</param>
    /// <param name="paraValue">Parameter value.</param>
    public void SetShaderPara(string paraName, ShaderParaType paraType, Texture paraValue)
    {
        // check Invalid value.
        if(string.IsNullOrEmpty(paraName))
        {
            Debug.LogError("[MobShaderController.SetShaderPara] paraName Is NullOrEmpty.");
            return;
        }

        /*** call setting method***/

        if(paraType == ShaderParaType.Texture)
        {
            setTexturePara(paraName, paraValue);
        }
        else
        {
            Debug.LogError("[MobShaderController.SetShaderPara] paraType is incompatible.");
            return;
        }
    }

    /// <summary>
    /// Sets the parameter.
    /// </summary>
    /// <param name="paraName">Parameter name.</param>
    /// <param name="paraType">Parameter type.</param>
    /// <param name="paraValue">Parameter value.</param>
    public void SetShaderPara(string paraName, ShaderParaType paraType, Vector4 paraValue)
    {
        // check Invalid value.
        if(string.IsNullOrEmpty(paraName))
        {
            Debug.LogError("[MobShaderController.SetShaderPara] paraName Is NullOrEmpty.");
            return;
        }

        /*** call setting method***/

        if(paraType == ShaderParaType.Vector)
        {
            setVectorPara(paraName, paraValue);
        }
        else
        {
            Debug.LogError("[MobShaderController.SetShaderPara] paraType is incompatible.");
            return;
        }
    }

    /// <summary>
    /// Sets the parameter.
    /// </summary>
    /// <param name="paraName">Parameter name.</param>
    /// <param name="paraType">Parameter type.</param>
    /// <param name="paraValue">Parameter value.</param>
    public void SetShaderPara(string paraName, ShaderParaType paraType, object paraValue)
    {
        // check Invalid value.
        if(string.IsNullOrEmpty(paraName))
        {
            Debug.LogError("[MobShaderController.SetShaderPara] paraName Is NullOrEmpty.");
            return;
        }

        /*** call setting method***/

        if(paraType == ShaderParaType.Int)
        {
            // Unboxing casts: the boxed value must have exactly the type matching paraType. For
            // example, a boxed int passed as Float throws InvalidCastException.
            setIntPara(paraName, (int)paraValue);
        }
        else if(paraType == ShaderParaType.Float)
        {
            setFloatPara(paraName, (float)paraValue);
        }
        else if(paraType == ShaderParaType.Color)
        {
            setColorPara(paraName, (Color)paraValue);
        }
        else if(paraType == ShaderParaType.Texture)
        {
            setTexturePara(paraName, (Texture)paraValue);
        }
        else if(paraType == ShaderParaType.Vector)
        {
            setVectorPara(paraName, (Vector4)paraValue);
        }
        else
        {
            Debug.LogError("[MobShaderController.SetShaderPara] paraType is incompatible.");
            return;
        }
    }

    /// <summary>
    /// Restoring the specified shader.
    /// </summary>
    /// <param name="shaderName">Shader name.</param>
    /// <param name="subName">Sub name.</param>
    public void RestoreShader(string shaderName, string subName)
    {
        // Must match the key built in InitShader (name plus sub name).
        shaderName += subName;

        // An effect that is not on top only has its snapshot dropped; the renderers are not
        // touched. The active effect is handled by the next branch, even if it also has a saved
        // entry.
        if(_materialOrigDict.ContainsKey(shaderName) && shaderName != _shaderName)
        {
            _shaderMameList.Remove(shaderName);
            _materialOrigDict.Remove(shaderName);
        }
        else if(shaderName == _shaderName)
        {
            // An older snapshot of the active key is out of date, so it leaves the stack first.
            _shaderMameList.Remove(shaderName);
            _materialOrigDict.Remove(shaderName);
            // The last stacked key holds the materials from before the active effect. With only
            // "NULL" left, this returns to the originals and resets the history. Throws if the
            // stack is empty.
            _shaderName = _shaderMameList[_shaderMameList.Count-1];

            for(int index = 0; index < _rdsList.Count; index++)
            {
                Renderer[] rds = _rdsList[index];
                List<Material[]> orgMes = _materialOrigDict[_shaderName][index];

                for(int meIndex = 0; meIndex < rds.Length; meIndex++)
                {
                    // Assigns the stored copies themselves, so the snapshot materials become the
                    // live ones. The entry is removed right after.
                    rds[meIndex].materials = orgMes[meIndex];
                }
            }

            _shaderMameList.Remove(_shaderName);
            _materialOrigDict.Remove(_shaderName);
        }
    }

    /// <summary>
    /// Restore shader from data.
    /// </summary>
    /// <param name="shaderID">Shader identifier.</param>
    public void RestoreShaderFromData(int shaderID)
    {
        // check Invalid value.
        if(!BaseData<int, ShaderData>.Data.ContainsKey(shaderID))
        {
            Debug.LogError("[MobShaderController.RestoreShaderFromData] invalid ShaderID in ShaderData. ShaderID: " + shaderID);
            return;
        }

        /*** Setup shader ***/

        ShaderData data = BaseData<int, ShaderData>.Data[shaderID];

        // Uses the same key construction as InitShaderFromData.
        RestoreShader(data.ShaderName, shaderID.ToString());
    }

    /// <summary>
    /// Start is called before the first frame.
    /// </summary>
    private void Start()
    {
        // Only logs a missing ModelRender; nothing else happens in Start.
        if(checkPublicAvailability())
        {
            return;
        }
    }

    /// <summary>
    /// Check the public availability.
    /// </summary>
    /// <returns>The public availability.</returns>
    private bool checkPublicAvailability()
    {
        if(ModelRender == null)
        {
            Debug.LogError("[MobShaderController.checkPublicAvailability] ModelRender is null. gameObject.name: " + this.gameObject.name, this.gameObject);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gets the childs rds.
    /// </summary>
    /// <returns>The childs rds.</returns>
    /// <param name="obj">Object.</param>
    private Renderer[] getChildsRds(GameObject obj)
    {
        if(obj == null)
        {
            Debug.LogError("[MobShaderController.getChildsRds] obj is null. gameObject.name: " + this.gameObject.name, this.gameObject);
            return new Renderer[0];
        }

        // Includes obj itself. By default inactive children are skipped, so renderers inactive at
        // this moment get no effect.
        return obj.GetComponentsInChildren<Renderer>();
    }

    /// <summary>
    /// Sets the int.
    /// </summary>
    /// <param name="paraName">Parameter name.</param>
    /// <param name="paraValue">Parameter value.</param>
    private void setIntPara(string paraName, int paraValue)
    {
        for(int index = 0; index < _rdsList.Count; index++)
        {
            Renderer[] rds = _rdsList[index];
            // Run through render components.
            for(int rdsIndex = 0; rdsIndex < rds.Length; rdsIndex++)
            {
                // Run through materials of render components.
                for(int rdMaterial = 0; rdMaterial < rds[rdsIndex].materials.Length; rdMaterial++)
                {
                    rds[rdsIndex].materials[rdMaterial].SetInt(paraName, paraValue);
                }
            }
        }
    }

    /// <summary>
    /// Sets the float.
    /// </summary>
    /// <param name="paraName">Parameter name.</param>
    /// <param name="paraValue">Parameter value.</param>
    private void setFloatPara(string paraName, float paraValue)
    {
        for(int index = 0; index < _rdsList.Count; index++)
        {
            Renderer[] rds = _rdsList[index];
            // Run through render components.
            for(int rdsIndex = 0; rdsIndex < rds.Length; rdsIndex++)
            {
                // Run through materials of render components.
                for(int rdMaterial = 0; rdMaterial < rds[rdsIndex].materials.Length; rdMaterial++)
                {
                    rds[rdsIndex].materials[rdMaterial].SetFloat(paraName, paraValue);
                }
            }
        }
    }

    /// <summary>
    /// Sets the color.
    /// </summary>
    /// <param name="paraName">Parameter name.</param>
    /// <param name="paraValue">Parameter value.</param>
    private void setColorPara(string paraName, Color paraValue)
    {
        for(int index = 0; index < _rdsList.Count; index++)
        {
            Renderer[] rds = _rdsList[index];
            // Run through render components.
            for(int rdsIndex = 0; rdsIndex < rds.Length; rdsIndex++)
            {
                // Run through materials of render components.
                for(int rdMaterial = 0; rdMaterial < rds[rdsIndex].materials.Length; rdMaterial++)
                {
                    rds[rdsIndex].materials[rdMaterial].SetColor(paraName, paraValue);
                }
            }
        }
    }

    /// <summary>
    /// Sets the texture.
    /// </summary>
    /// <param name="paraName">Parameter name.</param>
    /// <param name="paraValue">Parameter value.</param>
    private void setTexturePara(string paraName, Texture paraValue)
    {
        for(int index = 0; index < _rdsList.Count; index++)
        {
            Renderer[] rds = _rdsList[index];
            // Run through render components.
            for(int rdsIndex = 0; rdsIndex < rds.Length; rdsIndex++)
            {
                // Run through materials of render components.
                for(int rdMaterial = 0; rdMaterial < rds[rdsIndex].materials.Length; rdMaterial++)
                {
                    rds[rdsIndex].materials[rdMaterial].SetTexture(paraName, paraValue);
                }
            }
        }
    }

    /// <summary>
    /// Sets the vector.
    /// </summary>
    /// <param name="paraName">Parameter name.</param>
    /// <param name="paraValue">Parameter value.</param>
    private void setVectorPara(string paraName, Vector4 paraValue)
    {
        for(int index = 0; index < _rdsList.Count; index++)
        {
            Renderer[] rds = _rdsList[index];
            // Run through render components.
            for(int rdsIndex = 0; rdsIndex < rds.Length; rdsIndex++)
            {
                // Run through materials of render components.
                for(int rdMaterial = 0; rdMaterial < rds[rdsIndex].materials.Length; rdMaterial++)
                {
                    rds[rdsIndex].materials[rdMaterial].SetVector(paraName, paraValue);
                }
            }
        }
    }

    /// <summary>
    /// Asynnce setting a shader paramator.
    /// </summary>
    /// <returns>IEnumerator.</returns>
    /// <param name="paraName">Parameter name.</param>
    /// <param name="paraType">Parameter type.</param>
    /// <param name="paraValue">Parameter value.</param>
    private IEnumerator _setShaderParaAsync(string paraName, ShaderParaType paraType, string paraValue)
    {
        // check Invalid value.
        if(string.IsNullOrEmpty(paraName))
        {
            Debug.LogError("[MobShaderController._setShaderParaAsync] paraName Is NullOrEmpty.");
            yield break;
        }

        // Check paraType, call method along with parameter.
        if(paraType == ShaderParaType.Texture)
        {
            List<object> paraObj = new List<object>();
            paraObj.Add(paraName);

            // paraName travels in paraObj[0] so the callback knows which property to set.
            StartCoroutine(Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(gameObject, _setShaderParaAsynccCallBack, paraObj, _textureUIResourceRoot + paraValue, true));
        }
        else
        {
            Debug.LogError("[MobShaderController._setShaderParaAsync] paraType is incompatible.");
            yield break;
        }
    }

    /// <summary>
    /// Get async asset file callback method.
    /// </summary>
    /// <param name="downloadedObj">Down loaded object.</param>
    /// <param name="paraObj">Parameters object.</param>
    private void _setShaderParaAsynccCallBack(UnityEngine.Object downloadedObj, List<object> paraObj)
    {
        if(downloadedObj != null)
        {
            // Reads index 0, matching the list built in _setShaderParaAsync.
            string paraName = (string)paraObj[0];
            Texture texture = downloadedObj as Texture;

            if(texture != null)
            {
                setTexturePara(paraName, texture);
            }
            else
            {
                Debug.LogError("[MobShaderController._setShaderParaAsynccCallBack] Asset is not Texture.");
            }
        }
        else
        {
            Debug.LogError("[MobShaderController._setShaderParaAsynccCallBack] downloadedObj is null.");
        }
    }
    
    /// <summary>
    /// Converts a hex color string to a Color.
    /// </summary>
    /// <returns>The to color.</returns>
    /// success: A = 1
    /// failure: A = 0
    /// <param name="colorCode">Color code.</param>
    private Color hexStringToColor(string colorCode)
    {
        if(string.IsNullOrEmpty(colorCode))
        {
            Debug.LogError("[MobShaderController.stringToColor] colorCode IsNullOrEmpty. colorCode: " + colorCode);
            return new Color();
        }

        // Starts transparent, so a parse that only partly runs is never returned opaque.
        Color color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        // Parse each 2-digit hex pair into a 0-1 channel value.
        if(colorCode != null && colorCode.Length > 0)
        {
            try
            {
                // Two hex digits per channel, divided by 255. For example, "FF8000" gives r 1, g
                // 128/255 ≈ 0.502, b 0, a 1. A leading '#' fails to parse, and fewer than 6
                // characters throws in Substring; both end in the catch below.
                color.r = int.Parse(colorCode.Substring(0, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
                color.g = int.Parse(colorCode.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
                color.b = int.Parse(colorCode.Substring(4, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;

                // Only an 8-character code carries alpha: "FF800080" gives a ≈ 0.502. Any other
                // length of 6 or more is opaque, and extra characters are ignored.
                if (colorCode.Length == 8)
                {
                    color.a = int.Parse(colorCode.Substring(6, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
                }
                else
                {
                    color.a = 1.0f;
                }
                
            }
            catch (Exception e)
            {
                Debug.LogError("[MobShaderController.hexStringToColor] Could not convert colorCode to Color. colorCode: " + colorCode + "." + e);
                return new Color(0.0f, 0.0f, 0.0f, 0.0f);
            }
        }
        else
        {
            Debug.LogError("[MobShaderController.hexStringToColor] colorCode is null or empty");
        }

        return color;
    }
}
