/*
 * Lever arm kinds numbered from 1, so a default 0 names no member.
 */
namespace PRITEDEX.Freedom.Domain
{

    public enum LeverArmType 
    {

                Fixed = 1,
                Variable = 2,                
                Fuel = 3
    }  
}
