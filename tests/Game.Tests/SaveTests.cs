using System.Text;
using Newtonsoft.Json.Linq;
using Our;
using Xunit;

namespace Game.Tests
{
    public class SaveTests : EngineTest
    {
        // B53: the save container round-trips through JSON and BSON and refuses another serializer version.
        [Fact]
        public void SaveContainerRoundTripsAndChecksVersion()
        {
            var save = new GameSaveJSONSerializer();
            save.SetValue("Gold", 1250);
            save.SetValue("Name", "Commander");
            save.SetValue("Speed", 1.5f);

            var fromJson = new GameSaveJSONSerializer();
            Assert.True(fromJson.FromJson(save.ToJson()));
            Assert.Equal(1250, fromJson.GetInt("Gold", 0));
            Assert.Equal("Commander", fromJson.GetString("Name", ""));

            var fromBson = new GameSaveJSONSerializer();
            Assert.True(fromBson.FromBson(save.ToBson()));
            Assert.Equal(1.5f, fromBson.GetFloat("Speed", 0f));
            Assert.Equal(3, fromBson.Count());

            JObject other = save.ToJObject();
            other["_MetaData"]["SerializerVersion"] = 2.0f;
            var refused = new GameSaveJSONSerializer();
            Assert.False(refused.FromJson(other.ToString()));
            Assert.Equal(0, refused.Count());
            Assert.False(refused.FromJson(""));
        }

        // B53: saves are obfuscated with a key bound to this device and decode back to the same bytes.
        [Fact]
        public void SaveDataEncoderIsDeviceBoundAndReversible()
        {
            byte[] data = Encoding.UTF8.GetBytes("{\"Gold\":1250}");
            var encoder = new SaveDataEncoder("secret-key");
            byte[] encoded = encoder.EncodeSaveData(data);
            Assert.NotEqual(data, encoded);
            Assert.Equal(data, encoder.DecodeSaveData(encoded));
            Assert.NotEqual(data, new SaveDataEncoder("other-key").DecodeSaveData(encoded));
        }
    }
}
