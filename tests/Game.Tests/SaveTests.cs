using System.Text;
using Newtonsoft.Json.Linq;
using Our;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests for the save container, the timer's saved end and the save encoder.
    /// </summary>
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
            // Three values were set. The _MetaData entry that holds the serializer version is not
            // counted.
            Assert.Equal(3, fromBson.Count());

            JObject other = save.ToJObject();
            // A serializer version other than the container's own makes the load fail.
            other["_MetaData"]["SerializerVersion"] = 2.0f;
            var refused = new GameSaveJSONSerializer();
            Assert.False(refused.FromJson(other.ToString()));
            // A refused load leaves no values behind. Empty input is refused too.
            Assert.Equal(0, refused.Count());
            Assert.False(refused.FromJson(""));
        }

        // A45: a timer keeps its end as a server timestamp in the save; loaded after that time has passed (the game closed
        // meanwhile), the frame's timer update finishes it once; one still running counts down from the server clock.
        [Fact]
        public void TimersEndOnTheServerClockAcrossSaves()
        {
            DataTests.Boot(0, 0);
            IGameSave save = GameSaveController.Get();
            var running = new GameDataTimer();
            running.StartTimer(600);
            running.Save(save, "Running");
            // The save holds the end as a server timestamp, now + 600. A moment may pass before
            // the check, hence the range 599 to 600.
            Assert.InRange(save.GetDouble("Running", 0) - GameDataTimer.GetServerTimestamp(), 599, 600);

            // This end lies five seconds in the past, as if the game had been closed meanwhile.
            save.SetDouble("Finished", GameDataTimer.GetServerTimestamp() - 5);
            var finished = new GameDataTimer();
            int reached = 0;
            finished._OnReachZeroOnce = t => reached++;
            finished.Load(save, "Finished");
            EngineLoop.RunFrames(3);

            // Over three frames the reach-zero callback fires once, not once per frame.
            Assert.Equal(1, reached);
            Assert.True(finished.CanFinishTimedOperation);
            Assert.InRange(running.CalcRemainingSeconds(), 598, 600);
            Assert.False(running.CanFinishTimedOperation);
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
            // A different key must not give back the original bytes.
            Assert.NotEqual(data, new SaveDataEncoder("other-key").DecodeSaveData(encoded));
        }
    }
}
