/*
 * Each value is its percentage, so Percent60 cast to int is 60.
 */
namespace PRITEDEX.Freedom.Domain
{

    public enum Percentage
    {

        Percent0      = 0,
        Percent20     = 20,
        Percent40     = 40,
        Percent60     = 60,
        Percent80     = 80,
        Percent100    = 100
    }
}
