/// <summary>
/// Column indices of the body part table (InputFiles/BodyParts2), in order. The DNA code columns must stay adjacent.
/// </summary>
public enum BodyPartValues
{
    ITEM_CODE = 0,
    ITEM_NAME = 1,
    TYPE = 2,
    HEALTH = 3,
    STAMINA = 4,
    SPEED = 5,
    JUMP = 6,
    ATTACK = 7,
    CHARGE = 8,
    SIZE = 9,
    PEDAL_TYPE = 10,
    SKELETON_DATA_1 = 11,
    SKELETON_DATA_2 = 12,
    SLOT_SIZE = 13,
    SORTING_LAYER_1 = 14,
    SORTING_LAYER_2 = 15,
    DNA_CODE_1 = 16,
    DNA_CODE_2 = 17,
    DNA_CODE_3 = 18,
    SKILL_1 = 19,
    SKILL_2 = 20,
    ROTATE_BONE = 21,
}
