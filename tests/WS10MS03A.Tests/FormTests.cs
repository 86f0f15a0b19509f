using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace WS10MS03A.Tests
{
    [Collection("form")]
    public class FormTests
    {
        const string M = Devices.Motor, L = Devices.Led;

        [Fact]
        public void Start_opens_ten_unlinked_panels_and_the_common_controls()
        {
            using (var ui = new Ui())
            {
                for (int n = 0; n < 10; n++)
                {
                    Assert.True(ui.Enabled("buttLnk" + n));
                    Assert.False(ui.Enabled("buttSet" + n));
                    Assert.False(ui.Linked(n));
                    // The private Type array holds 0 for every slot that no device has answered
                    // yet.
                    Assert.Equal(0, ((int[])ui.Field("Type"))[n]);
                }
                Assert.Equal("Stop All Devices", ui.Text("button1"));
                Assert.Equal("Execute", ui.Text("button11"));
                ui.Pump(300);  // timer1 and timer2 tick over the empty slots
            }
        }

        [Fact]
        public void Link_shows_name_and_captions_and_refuses_bad_addresses()
        {
            using (var ui = new Ui())
            {
                // Linking the motor enables Set, Stop and the reverse box and disables Link for
                // that slot.
                ui.Link(0, M);
                Assert.Equal("DC Motor", ui.Text("devNam0"));
                Assert.True(ui.Linked(0));
                Assert.True(ui.Enabled("buttSet0") && ui.Enabled("buttStp0") && ui.Enabled("devRev0"));
                Assert.False(ui.Enabled("buttLnk0"));
                Assert.Equal("Set to", ui.Text("buttSet0"));

                // An LED slot turns its Set, Inc and Dec buttons into per-channel setters and its
                // three readings into R, G and B levels, and it has no direction to reverse.
                ui.Link(1, L);
                Assert.Equal("RGB LED", ui.Text("devNam1"));
                Assert.Equal(new[] { "Set R", "Set G", "Set B", "R 0%", "G 0%", "B 0%" },
                    new[] { ui.Text("buttSet1"), ui.Text("buttInc1"), ui.Text("buttDec1"),
                            ui.Text("devPwm1"), ui.Text("devRpm1"), ui.Text("devPam1") });
                Assert.False(ui.Enabled("devRev1"));

                ui.Link(4, Devices.Nobody);
                Assert.Equal("CANT CONCT", ui.Text("devNam4"));
                Assert.False(ui.Linked(4));

                ui.Link(5, "localhost");  // no dot: not tried, although the motor listens there
                Assert.Equal("CANT CONCT", ui.Text("devNam5"));
                Assert.False(ui.Linked(5));
            }
        }

        [Fact]
        public void Unlink_resets_the_panel()
        {
            using (var ui = new Ui())
            {
                ui.Link(0, M);
                ui.Click("buttUnl0");
                Assert.False(ui.Linked(0));
                // Unlinking turns the address box back to white from the Lime that Linked checks
                // for.
                Assert.Equal(Color.White, ui.C<TextBox>("devAdr0").BackColor);
                Assert.Equal("", ui.Text("devNam0").Trim());
                Assert.True(ui.Enabled("buttLnk0"));
                Assert.False(ui.Enabled("buttSet0") || ui.Enabled("buttUnl0") || ui.Enabled("buttStp0"));
                ui.Link(0, M);  // the slot can be linked again
                Assert.True(ui.Linked(0));
            }
        }

        [Fact]
        public void Set_forward_and_reversed_shows_the_live_readings()
        {
            using (var ui = new Ui())
            {
                ui.Link(0, M);
                ui.Set(0, 40);
                Assert.False(ui.Enabled("devRev0"));  // direction locked until Stop
                ui.Shows("devPwm0", "F 40%");
                ui.Shows("devRpm0", "1200 RPM");
                ui.Shows("devPam0", "800 mA");

                ui.Link(2, M);
                // A reversed 30 % reads back with an R prefix and 30 * 30 = 900 RPM.
                ui.Set(2, 30, reverse: true);
                ui.Shows("devPwm2", "R 30%");
                ui.Shows("devRpm2", "900 RPM");
            }
        }

        [Fact]
        public void Set_R_G_B_on_the_LED()
        {
            using (var ui = new Ui())
            {
                ui.Link(1, L);
                // On the LED, Set drives R, Inc drives G and Dec drives B, so the three readings
                // come out as 40, 20 and 10.
                ui.Set(1, 40);
                ui.Num("numInc1", 20); ui.Num("numIat1", 0); ui.Click("buttInc1");
                ui.Num("numDec1", 10); ui.Num("numDat1", 0); ui.Click("buttDec1");
                ui.Shows("devPwm1", "R 40%");
                ui.Shows("devRpm1", "G 20%");
                ui.Shows("devPam1", "B 10%");
            }
        }

        [Fact]
        public void Inc_raises_the_output()
        {
            using (var ui = new Ui())
            {
                ui.Link(1, M);
                ui.Set(1, 20);
                ui.Shows("devPwm1", "F 20%");
                // Inc adds to the level already set: 20 + 15 = 35.
                ui.Num("numInc1", 15); ui.Num("numIat1", 0);
                ui.Click("buttInc1");
                ui.Shows("devPwm1", "F 35%");
            }
        }

        [Fact]
        public void Dec_lowers_the_output_and_clears_below_the_minimum()
        {
            using (var ui = new Ui())
            {
                ui.Link(0, M);
                ui.Set(0, 40);
                // Dec subtracts from the current level: 40 - 10 = 30.
                ui.Num("numDec0", 10); ui.Num("numDat0", 0);
                ui.Click("buttDec0");
                ui.Shows("devPwm0", "F 30%");
                // Waiting for the polls to finish keeps a late answer from refilling the readings
                // that the next click clears.
                ui.Quiet(0);
                ui.Num("numDec0", 25);
                ui.Click("buttDec0");  // 5 % is below the motor's minimum of 10 %
                Assert.Equal(new[] { "0%", "0 RPM", "0 mA" }, new[] { ui.Text("devPwm0"), ui.Text("devRpm0"), ui.Text("devPam0") });
                ui.Pump(1500);
                Assert.Equal("0%", ui.Text("devPwm0"));
            }
        }

        [Fact]
        public void Stop_clears_the_readings_and_stops_the_device()
        {
            using (var ui = new Ui())
            {
                ui.Link(2, M);
                ui.Set(2, 40);
                ui.Shows("devPwm2", "F 40%");
                ui.Quiet(2);
                ui.Click("buttStp2");
                Assert.Equal(new[] { "0%", "0 RPM", "0 mA" }, new[] { ui.Text("devPwm2"), ui.Text("devRpm2"), ui.Text("devPam2") });
                // Stopping unlocks the reverse box again.
                Assert.True(ui.Enabled("devRev2"));
                ui.Pump(1500);
                Assert.Equal("0%", ui.Text("devPwm2"));
                ui.Num("numInc2", 15); ui.Num("numIat2", 0);
                ui.Click("buttInc2");  // from 0, not from 40, once the device has stopped
                ui.Shows("devPwm2", "F 15%");
            }
        }

        [Fact]
        public void Watch_timer_unlinks_a_slot_that_is_not_polled()
        {
            using (var ui = new Ui())
            {
                // The watch timer's default interval is 180000 ms.
                var watch = (Timer)ui.Field("tmWatch3");
                Assert.Equal(180000, watch.Interval);
                ui.Link(3, M);
                watch.Stop(); watch.Interval = 300; watch.Start();  // three minutes, shortened
                // Until gives the form up to 8 s to unlink the slot.
                ui.Until(() => !ui.Linked(3), "slot 3 unlinked");
                Assert.True(ui.Enabled("buttLnk3"));
                Assert.Equal("", ui.Text("devNam3").Trim());
            }
        }

        [Fact]
        public void Stop_All_stops_every_linked_device()
        {
            using (var ui = new Ui())
            {
                ui.Link(0, M); ui.Link(1, L);
                ui.Set(0, 40); ui.Set(1, 40);
                ui.Shows("devPwm0", "F 40%");
                ui.Shows("devPwm1", "R 40%");
                // Quiet(1) waits until no poll of slots 0 or 1 is still in flight, so no late
                // answer overwrites the cleared readings.
                ui.Quiet(1);
                ui.Click("button1");
                Assert.Equal("0%", ui.Text("devPwm0"));
                // A stopped LED still shows its R channel label, at 0 %.
                Assert.Equal("R 0%", ui.Text("devPwm1"));
                // Stop All halts the devices but leaves both slots linked.
                Assert.True(ui.Linked(0) && ui.Linked(1));
            }
        }

        [Fact]
        public void Unlink_All_unlinks_every_linked_device()
        {
            using (var ui = new Ui())
            {
                ui.Link(0, M); ui.Link(9, L);
                ui.Click("button2");
                Assert.False(ui.Linked(0) || ui.Linked(9));
                Assert.True(ui.Enabled("buttLnk0") && ui.Enabled("buttLnk9"));
            }
        }

        [Fact]
        public void Record_save_load_link_selected_execute_and_break()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            using (var ui = new Ui())
            {
                // Slots 0, 1 and 6 are linked, so only those three slots get an address in the
                // saved file.
                ui.Link(0, M); ui.Link(1, L); ui.Link(6, M);
                ui.C<CheckBox>("devRev0").Checked = true;
                ui.Click("button8");                                  // Memory Start
                // While recording, the reverse boxes of the motor slots are locked.
                Assert.False(ui.Enabled("devRev0") || ui.Enabled("devRev6"));
                ui.Set(0, 30, reverse: true);
                ui.Num("numUd1", 1); ui.Click("button9");             // Insert Delay 1 s
                ui.Num("numInc0", 10); ui.Num("numIat0", 0); ui.Click("buttInc0");
                ui.Set(1, 42);                                        // 42 is the code of '*'
                ui.Click("button10");                                 // Memory End
                // Four rows are recorded: Set, the delay, Inc and the LED's Set.
                Assert.Equal("4", ui.Text("cmdMem"));
                Assert.Equal("0%", ui.Text("devPwm0"));               // recorded, not sent
                ((SaveFileDialog)ui.Field("saveFileDialog1")).FileName = file;
                ui.Handler("button7_Click");                          // Save To File
            }
            // The first line lists each of the ten slots' addresses, with * for unlinked slots,
            // and the header follows. The rows come next, and the delay row keeps only its
            // seconds, 1, in the Command column.
            Assert.Equal(new[] { "127.0.0.1,127.0.0.2,*,*,*,*,127.0.0.1,*,*,*", "Device,Command,Duty,AtTime",
                                 "0,Set,158,0", "*,1,*,*", "0,Inc,10,0", "1,Set,42,0" },
                         File.ReadAllLines(file));

            using (var ui = new Ui())
            {
                ((OpenFileDialog)ui.Field("openFileDialog1")).FileName = file;
                ui.Handler("button5_Click");                          // Read From File
                Assert.Equal(M, ui.Text("devAdr0"));
                Assert.Equal(L, ui.Text("devAdr1"));
                Assert.Equal("4", ui.Text("cmdRead"));
                // Only slots that have an address in the file are linked; slot 2 held *, so it
                // stays unlinked.
                ui.Click("button6");                                  // Link Selected
                Assert.Equal("DC Motor", ui.Text("devNam0"));
                Assert.Equal("RGB LED", ui.Text("devNam1"));
                Assert.False(ui.Linked(2));

                ui.Click("button11");                                 // Execute
                ui.Shows("devPwm0", "R 40%");
                ui.Shows("devPwm1", "R 42%");
                // The Execute button turns GreenYellow again once the run, including its 1 s
                // delay, is over.
                ui.Until(() => ui.C<Button>("button11").BackColor == Color.GreenYellow, "run ends");

                ui.C<CheckBox>("checkBox1").Checked = true;           // Repeat
                ui.Click("button11");
                // With Repeat on, the run is broken after half a second, and the 1.5 s wait
                // afterwards checks that no further pass starts the motor again.
                ui.Pump(500);
                ui.Click("button12");                                 // Break
                ui.Shows("devPwm0", "0%");
                Assert.Equal("R 0%", ui.Text("devPwm1"));
                ui.Pump(1500);
                Assert.Equal("0%", ui.Text("devPwm0"));
            }
            File.Delete(file);
        }

        [Fact]
        public void A_full_list_drops_the_click()
        {
            using (var ui = new Ui())
            {
                ui.Link(0, M);
                ui.Click("button8");
                // Clicking directly, without the 250 ms pump of Ui.Click, fills the list with 256
                // delay rows.
                for (int i = 0; i < 256; i++) ui.C<Button>("button9").PerformClick();
                Assert.Equal("256", ui.Text("cmdMem"));
                // With the list full, the Set is neither added as a row nor sent to the motor.
                ui.Set(0, 40);
                Assert.Equal("256", ui.Text("cmdMem"));
                ui.Pump(1500);
                Assert.Equal("0%", ui.Text("devPwm0"));  // not sent live either
            }
        }

        [Fact]
        public void A_loaded_row_that_is_not_a_digit_becomes_a_pause_row()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            // The file has an all-* address line, the header, a row whose device column is the
            // letter P and a Dec row for slot 2.
            File.WriteAllText(file, "*,*,*,*,*,*,*,*,*,*\r\nDevice,Command,Duty,AtTime\r\nP,3,*,*\r\n2,Dec,7,5\r\n");
            using (var ui = new Ui())
            {
                ((OpenFileDialog)ui.Field("openFileDialog1")).FileName = file;
                ui.Handler("button5_Click");
                var list = (char[,])ui.Field("cmdList");
                // Each row is stored as four chars: the device digit, the command's first letter
                // and the numbers as char codes. The P row becomes a pause row of 3 with * in the
                // other columns.
                Assert.Equal(new[] { '*', (char)3, '*', '*', '2', 'D', (char)7, (char)5 },
                    new[] { list[0, 0], list[0, 1], list[0, 2], list[0, 3], list[1, 0], list[1, 1], list[1, 2], list[1, 3] });
                Assert.Equal("2", ui.Text("cmdRead"));
                // The address line held only *, so slot 0 is not marked in devList.
                Assert.False(((bool[])ui.Field("devList"))[0]);
            }
            File.Delete(file);
        }
    }
}
