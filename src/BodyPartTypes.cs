/// <summary>
/// Enumerations classifying body parts by attack style, pedal type, size, slot and kind, plus a
/// delegate taking a slot and a part template.
/// </summary>
public enum BodyPartAttackType {
    DASH = 0,
    HOP = 1,
    NONE = 2,
}

public enum BodyPartPedalType {
    BIPED = 0,
    QUAD = 1,
    ANY = 2,
}

public enum BodyPartSize {
    TINY = 0,
    SMALL = 1,
    MEDIUM = 2,
    LONG = 3,
}

/// <summary>
/// Arms, legs, ears and wings each get separate front and back slots.
/// </summary>
public enum BodyPartSlot {
    FRONT_ARM = 0,
    BACK_ARM = 1,
    FRONT_LEG = 2,
    BACK_LEG = 3,
    FRONT_EAR = 4,
    BACK_EAR = 5,
    MOUTH = 6,
    HEAD = 7,
    TAIL = 8,
    HORNS = 9,
    FRONT_WING = 10,
    BACK_WING = 11,
}

public enum BodyPartType {
    ARM = 0,
    LEG = 1,
    EARS = 2,
    MOUTH = 3,
    HEAD = 4,
    TAIL = 5,
    HORNS = 6,
    WING = 7,
    NONE = 8,
}

public delegate void EquipPartDelegate(BodyPartSlot slot, PartTemplate part);
