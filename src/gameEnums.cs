/// <summary>
/// Enemy kinds; the int value indexes monsterPrefabs and names the tutorial steps.
/// </summary>
public enum ENEMY_TYPE
{
    WOLF,
    BOAR,
    BOAR_1,
    BOAR_2,
    BOAR_3,
    BEAR,
    BEAR_2,
    ELEPHANT,
    ELEPHANT_2,
    TIGER,
    TIGER_2,
    TORCH,
    ROCK,
    BRANCH,
    DOOR,
    TRACKDOOR,
    BEEHAVIE,
    ENDPOINT
}

/// <summary>
/// NORMAL, BOW and CROSSBOW are the Spearman, Archer and Crossbowman; NORMALMAN is the hostage.
/// </summary>
public enum HERO_TYPE
{
    NORMAL,
    BOW,
    CROSSBOW,
    NORMALMAN
}

public enum ANIMALL_TYPE
{
}

public enum LEVEL_TYPE
{
}

public enum SCENE_TYPE
{
}
