/*
 * Holds a serialized CustomProjectSetting reference on a component that also runs in edit mode,
 * and exposes it through a read/write property.
 */
using Utage;
using UnityEngine;

[AddComponentMenu("Utage/Lib/Other/BootCustomProjectSetting")]
[ExecuteInEditMode]
public class BootCustomProjectSetting : MonoBehaviour
{
    [SerializeField]
    CustomProjectSetting customProjectSetting;
    public CustomProjectSetting CustomProjectSetting
    {
        get { return customProjectSetting; }
        set { customProjectSetting = value; }
    }
}
