/*
 * Exercises PicasaController against a folder store that PICASA_STORE points to. A user is a
 * folder, an album is a subfolder, a contacts.txt lists friends one per line, and a photo's
 * caption and description are the lines of a text file named after the photo. Tests log in through
 * base64 settings, call invoke points with a fixed operation id, and inspect the session's users,
 * albums and pages of photos. The window tests wait for the connector's form to appear, act on its
 * named controls through Invoke on its thread, and then wait on the operation for its results.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Obvivia.ConnectorCommon;
using Obvivia.Interfaces.MediaExchange;
using Obvivia.PicasaCommunity;
using Xunit;

namespace Obvivia.Tests
{
    /// <summary>
    /// Runs the connector as the host's stand-in calls it, on a store made for each test: alice with
    /// contacts carol and bob, her album Holidays of three photos and Big of 250.
    /// </summary>
    public class PicasaTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own freshly filled
        /// store and controller.
        /// </summary>
        private string sStore = Ui.TempFolder();
        private PicasaController controller = new PicasaController();

        public PicasaTests()
        {
            // The variable is process-wide, so the store it names applies to every controller in
            // the process.
            Environment.SetEnvironmentVariable("PICASA_STORE", sStore);
            Directory.CreateDirectory(Path.Combine(sStore, "bob", "Trip"));
            Directory.CreateDirectory(Path.Combine(sStore, "carol"));
            Directory.CreateDirectory(Path.Combine(sStore, "alice"));
            File.WriteAllText(Path.Combine(sStore, "alice", "contacts.txt"), "carol\nbob\n");
            for (int i = 1; i <= 3; ++i)
            {
                string sPhoto = Ui.Picture(Path.Combine(sStore, "alice", "Holidays"), "h" + i + ".png", Color.Blue);
                // The first line of the text file is the photo's caption and the rest its
                // description, as the browse test reads back "Day 1" and "At the sea.".
                File.WriteAllText(sPhoto + ".txt", "Day " + i + "\nAt the sea.");
            }
            for (int i = 1; i <= 250; ++i)
            {
                // Zero-padded names such as b007 make name order match number order, which the
                // paging test relies on for b201.
                Ui.Picture(Path.Combine(sStore, "alice", "Big"), string.Format("b{0:000}.png", i), Color.Green, 2, 2);
            }
        }

        private void LogIn(string User)
        {
            SettingsContainer settings = new SettingsContainer();
            settings[PicasaSession.SettingUserName] = User;
            // The user name reaches the controller only through the serialized settings string,
            // the same path the round trip in the first test reads back.
            controller.Settings = settings.ToBase64();
        }

        private MediaOperation Invoke(string Point, params MediaStream[] Streams)
        {
            InvokeRequestMessage message = new InvokeRequestMessage();
            message.InvokePoint = Point;
            message.OperationID = "op";
            message.Streams = Streams;
            return controller.Invoke(message);
        }

        private static T OpenForm<T>() where T : Form
        {
            T frm = null;
            // The assignment inside the condition keeps the form last found. Its handle must exist
            // and it must be visible before Invoke can be called on it.
            Ui.Until(() => (frm = Application.OpenForms.OfType<T>().FirstOrDefault()) != null && frm.IsHandleCreated && frm.Visible);
            return frm;
        }

        [Fact]
        public void RegistersNamesPointsAndSettings()
        {
            Assert.Equal("Picasa", controller.ShortName);
            Assert.NotEmpty(controller.ControllerName + controller.VendorNotice + controller.LicenseID);
            MediaInvokePoint[] points = controller.InvokePoints;
            // Order matters: index 0 is browse, which brings photos in from the community, and
            // index 1 is share, which sends photos out.
            Assert.Equal(new[] { "Browse Picasa", "Share at Picasa" }, points.Select(p => p.Title));
            Assert.Equal(MediaInvokeGroup.Community, points[0].SinkGroup);
            Assert.Equal(InvokeStreamDirection.In, points[0].Direction);
            Assert.Equal(MediaInvokeGroup.Photos, points[1].SinkGroup);
            Assert.Equal(InvokeStreamDirection.Out, points[1].Direction);
            Assert.All(points, p => Assert.NotNull(p.Icon));

            LogIn("alice");
            SettingsContainer settings = new SettingsContainer();
            settings.Load(controller.Settings);
            Assert.Equal("alice", settings[PicasaSession.SettingUserName]);

            // With no user both operations end quietly with no result.
            LogIn("");
            MediaOperation browse = Invoke(points[0].ID);
            MediaOperation upload = Invoke(points[1].ID);
            Assert.IsType<BrowseInvoke>(browse);
            Assert.IsType<UploadInvoke>(upload);
            Assert.True(browse.Wait(10000) && upload.Wait(10000));
            Assert.Null(browse.Results);
            // An unknown invoke point throws a plain Exception with this message rather than
            // returning an operation.
            Assert.Equal("Invalid invoke point", Assert.Throws<Exception>(() => Invoke("other")).Message);
        }

        [Fact]
        public void LogsInOnlyAKnownUser()
        {
            LogIn("alice");
            Assert.True(controller.VerifyLogin());
            Assert.Equal("alice", controller.Session.CurrentUser.Name);
            LogIn("nobody");
            // A name with no folder in the store fails verification, and so does an empty name.
            Assert.False(controller.VerifyLogin());
            LogIn("");
            Assert.False(controller.VerifyLogin());
        }

        [Fact]
        public void UserHasAlbumsFriendsAndCreatesAlbums()
        {
            LogIn("alice");
            controller.VerifyLogin();
            PicasaUser alice = controller.Session.CurrentUser;
            // Albums come back sorted by name, so index 1 is Holidays with its three photos.
            Assert.Equal(new[] { "Big", "Holidays" }, alice.GetAlbums().Select(a => a.Name));
            Assert.Equal(3, alice.GetAlbums()[1].PhotoCount);

            PicasaAlbum album = alice.CreateAlbum("New");
            Assert.Equal("New", album.Name);
            Assert.Equal(new[] { "Big", "Holidays", "New" }, alice.GetAlbums().Select(a => a.Name));

            PicasaUser[] friends = alice.GetFriends();
            // Friends keep the order of contacts.txt, carol before bob. Sorting with
            // PicasaUserCompare then puts bob first.
            Assert.Equal(new[] { "carol", "bob" }, friends.Select(u => u.Name));
            Array.Sort(friends, new PicasaUserCompare());
            Assert.Equal("bob", friends[0].Name);
            Assert.Equal(new[] { "Trip" }, friends[0].GetAlbums().Select(a => a.Name));
            // Bob's contacts file is written only after his user object exists, and GetFriends
            // still sees it, so friends are read when they are asked for.
            File.WriteAllText(Path.Combine(sStore, "bob", "contacts.txt"), "carol\n");
            Assert.Equal(new[] { "carol" }, friends[0].GetFriends().Select(u => u.Name));
            // Creating an album under a friend rather than the logged-in user throws.
            Assert.Throws<Exception>(() => friends[0].CreateAlbum("x"));
        }

        [Fact]
        public void PhotosComeAPageAtATime()
        {
            LogIn("alice");
            controller.VerifyLogin();
            PicasaPhotoProvider big = controller.Session.CurrentUser.GetAlbums()[0];
            Assert.Equal(250, big.PhotoCount);
            Assert.Equal(100, big.GetPhotos(1, 100).Length);
            // Pages are numbered from 1. Page 3 of 100 covers photos 201 to 250, so it holds 50
            // and starts with b201.png.
            PicasaPhoto[] last = big.GetPhotos(3, 100);
            Assert.Equal(50, last.Length);
            Assert.EndsWith("b201.png", last[0].CreateMediaStream().Location);
            Assert.Equal(250, big.GetPhotos().Length);
        }

        [Fact]
        public void UploadWritesThePhotoIntoItsAlbum()
        {
            LogIn("alice");
            controller.VerifyLogin();
            PicasaAlbum album = (PicasaAlbum)controller.Session.CurrentUser.GetAlbums()[1];
            album.UploadPhoto(new MemoryStream(new byte[] { 1, 2, 3 }), "image/jpeg", "Caption", "Described");
            // The new photo follows h1 to h3, so it is at index 3. Its Location is a file URI
            // whose local path holds the uploaded bytes.
            MediaStream stream = album.GetPhotos()[3].CreateMediaStream();
            Assert.Equal("image/jpeg", stream.ContentType);
            Assert.Equal("Caption", stream.Caption);
            Assert.Equal("Described", stream.Description);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(new Uri(stream.Location).LocalPath));
        }

        [Fact]
        public void BrowseReturnsTheChosenPhotos()
        {
            LogIn("alice");
            MediaOperation op = Invoke(controller.InvokePoints[0].ID);
            Form frm = OpenForm<FormBrowse>();
            frm.Invoke(new MethodInvoker(delegate
            {
                // The friend list puts alice first and then her contacts by name, unlike the
                // contacts.txt order.
                Assert.Equal(new[] { "alice", "bob", "carol" }, ((DisplayList)frm.Controls["dlistFriends"]).AllItems.Select(i => i.Name));
                DisplayList albums = (DisplayList)frm.Controls["dlistAlbums"];
                // Selecting Holidays from code fills the photo list with its three photos, and
                // buttonAll ends the browse with all of them.
                albums.SelectedItem = albums.AllItems[1];
                Assert.Equal(3, ((DisplayList)frm.Controls["dlistPhotos"]).AllItems.Length);
                ((Button)frm.Controls["buttonAll"]).PerformClick();
            }));
            Assert.True(op.Wait(10000));
            Assert.Equal(new[] { "h1.png", "h2.png", "h3.png" }, op.Results.Select(s => s.Filename));
            Assert.Equal("Day 1", op.Results[0].Caption);
            Assert.Equal("At the sea.", op.Results[0].Description);
            Assert.Equal("image/png", op.Results[0].ContentType);
        }

        [Fact]
        public void LogoClickNamesThePageAndLeavesTheBrowserOpen()
        {
            LogIn("alice");
            MediaOperation op = Invoke(controller.InvokePoints[0].ID);
            Form frm = OpenForm<FormBrowse>();
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Console output is captured to see the page the logo names, and restored in finally
            // so later output is not lost.
            Console.SetOut(output);
            try
            {
                frm.Invoke(new MethodInvoker(delegate { Ui.Mouse(frm.Controls["picLogo"], "OnClick", 1, 1); }));
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("http://www.picasa.com", output.ToString());
            // The browse is still running after the logo click. Only the cancel button ends it,
            // and then with null results.
            Assert.False(op.Wait(500));
            frm.Invoke(new MethodInvoker(delegate
            {
                Assert.True(frm.Visible);
                ((Button)frm.Controls["buttonCancel"]).PerformClick();
            }));
            Assert.True(op.Wait(10000));
            Assert.Null(op.Results);
        }

        [Fact]
        public void ShareUploadsIntoANewAlbum()
        {
            LogIn("alice");
            string sDir = Ui.TempFolder();
            MediaStream[] streams = new[] { "one", "two" }.Select(s => new MediaStream
            {
                Filename = s + ".png", Caption = s, ContentType = "image/png",
                Location = Ui.Picture(sDir, s + ".png", Color.Red)
            }).ToArray();
            MediaOperation op = Invoke(controller.InvokePoints[1].ID, streams);
            Form frm = OpenForm<FormStartUpload>();
            frm.Invoke(new MethodInvoker(delegate
            {
                // Typing a new album name before OK makes the upload create alice/Shared and write
                // both streams into it.
                frm.Controls["textNewName"].Text = "Shared";
                ((Button)frm.Controls["buttonOK"]).PerformClick();
            }));
            Assert.True(op.Wait(10000));
            string[] lstFiles = Directory.GetFiles(Path.Combine(sStore, "alice", "Shared"), "*.png");
            Assert.Equal(2, lstFiles.Length);
            Assert.Equal(File.ReadAllBytes(streams[0].Location), File.ReadAllBytes(lstFiles[0]));
        }
    }
}
