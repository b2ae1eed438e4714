// Job 12's rule that the Player's runs do not reach: the binder refusing a save that names another type.
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using LansaRen.ThePurgeAR;
using Xunit;

namespace Game.Tests
{
    public class GameHistoryTests
    {
        [Fact]
        public void SaveNamingAnotherTypeIsRefused()
        {
            using Session s = new Session(start: false);
            using (FileStream file = File.Create(Path.Combine(s.DataPath, "PurgeGameData.dat")))
            {
                new BinaryFormatter().Serialize(file, new System.Collections.Generic.Dictionary<string, int> { ["currentPurge"] = 9 });
            }
            Assert.Throws<SerializationException>(() => GameHistory.LoadGameData());
        }
    }
}
