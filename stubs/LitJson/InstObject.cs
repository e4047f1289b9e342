// Stand-in for a member of LitJson: the scripts read JsonData.Inst_Object, which the NuGet package
// LitJson 0.19.0 keeps private (field inst_object). This extension property hands out that live dictionary.
using System.Collections.Generic;
using System.Reflection;
using LitJson;

public static class JsonDataInstObject {
    static readonly FieldInfo instObject = typeof(JsonData).GetField("inst_object", BindingFlags.NonPublic | BindingFlags.Instance);

    extension(JsonData data) {
        public IDictionary<string, JsonData> Inst_Object =>
            data != null && data.IsObject ? (IDictionary<string, JsonData>)instObject.GetValue(data) : null;
    }
}
