/*
 * Each member's value equals the number in its name. Values step by 5 up to 20, then by 10 up to
 * 200, so casting to int gives the radius number directly.
 */
namespace PRITEDEX.Freedom.Settings
{
    public enum NotamRadius
    {
        Radius000 = 0,
        Radius005 = 5,
        Radius010 = 10,
        Radius015 = 15,
        Radius020 = 20,
        Radius030 = 30,
        Radius040 = 40,
        Radius050 = 50,
        Radius060 = 60,
        Radius070 = 70,
        Radius080 = 80,
        Radius090 = 90,
        Radius100 = 100,
        Radius110 = 110,
        Radius120 = 120,
        Radius130 = 130,
        Radius140 = 140,
        Radius150 = 150,
        Radius160 = 160,
        Radius170 = 170,
        Radius180 = 180,
        Radius190 = 190,
        Radius200 = 200,        
    }
}
