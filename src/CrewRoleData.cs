using System.Collections.Generic;

// One crew member: clothes, make-up, skin bar position (0..2), fat level (0..5), girl or boy.
public class CrewRoleData
{
    public List<string> allCloths = new List<string>();
    public List<string> allMakeupTools = new List<string>();
    public int colorIndex;
    public int fatIndex;
    public bool isGirl;
    public bool isLock;
}
