// Stand-in for Save Game Free's encoder (SaveGame.Encoder): no cipher, the text is handed back unchanged.
namespace BayatGames.SaveGameFree.Encoders
{
    public class SaveGameEncoder
    {
        public string Encode(string input, string password)
        {
            return input;
        }

        public string Decode(string input, string password)
        {
            return input;
        }
    }
}
