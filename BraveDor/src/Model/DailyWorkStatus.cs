/*
 * Declares the six daily status values: present, incomplete, absence, holiday, leave and mission.
 */
using BelroroUtils;

namespace BraveDor.Model
{
    public enum DailyWorkStatus
    {
        Present,
        Incomplete,
        Absence,
        Holiday,
        Leave,
        Mission,
    }
}
