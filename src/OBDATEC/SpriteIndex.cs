/*
 * Sprite choice by sex: Female is 0 and male 1.
 */
namespace OBDATEC
{
    public enum SpriteIndex
    {
        Female,
        male
    }
}
