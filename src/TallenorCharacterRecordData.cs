using System.Collections.Generic;
using LitJson;

// One character's saved look: worn asset ids and face steps ("Step,value"), stored as JSON.
public class TallenorCharacterRecordData
{
    public GameCharacterTypes selfCharacterType;
    public List<string> dressList = new List<string>();
    public List<string> faceList = new List<string>();

    public string ToJsonString()
    {
        return JsonMapper.ToJson(this);
    }
}
