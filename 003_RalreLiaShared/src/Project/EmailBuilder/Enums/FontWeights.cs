/*
 * Lists the font weights for email text, from Thin (0) up to Black.
 */
namespace RalreLia.Shared.Project.EmailBuilder.Enums
{
    public enum FontWeights
    {
        Thin,
        Light,
        Regular,
        Bold,
        Black
    }
}
