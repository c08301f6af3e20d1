/*
 * Five states with fixed values, from START (0) to OUTSIDE (4).
 */
namespace com.velvotec.api.enums
{
    public enum Status
    {
        START = 0,
        START_AND_END = 1,
        INSIDE = 2,
        END = 3,
        OUTSIDE = 4
    }
}
