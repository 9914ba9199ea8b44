/*
 * Holds serialized XML in a text asset and rebuilds its objects through the shared serializer
 * instance.
 */
using UnityEngine;

public class UnitySerializerReceipt : MonoBehaviour
{
    public TextAsset serializedXml;
    public string[] referenceValues;
    public UnityEngine.Object[] referenceObjects;

    public object[] Deserialize()
    {
        return UnitySerializer.SharedInstance.Deserialize(serializedXml.text);
    }
}
