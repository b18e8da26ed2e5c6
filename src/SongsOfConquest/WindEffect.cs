/*
 * Wind strengths with explicit values: None 0, Light 3, Medium 5, Heavy 8.
 */
namespace SongsOfConquest
{
    public enum WindEffect
    {
        None,
        Light = 3,
        Medium = 5,
        Heavy = 8
    }
}
