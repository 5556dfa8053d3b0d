// Stand-in for the configuration program that writes LanneLix's registry (not in this repository).
// Run by start.sh with Mono's C# shell: csharp -r:LanneLix.exe configure.cs
// The certificate name and the OIB are stored encoded, as Program.Main decodes them.
using Microsoft.Win32;
using LanneLix;

var key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\RIPOSHR\PUSOAP\VER.01");
key.SetValue("TargetLink", "http://localhost:3600/FiskalizacijaServiceTest");
key.SetValue("sTlsSsl", "HTTP");
key.SetValue("PrivateCerName", AppUtilities.EncodeTo(AppUtilities.StrToHex("FISKAL 1")));
key.SetValue("Oib", AppUtilities.EncodeTo(AppUtilities.StrToHex("12345678903")));
key.SetValue("AutomatskiUpit", "60");
key.Close();

var xch = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\SELDARA\Xchange\Params");
xch.SetValue("host", "127.0.0.1," + System.Environment.GetEnvironmentVariable("LANNELIX_SQL_PORT"));
xch.SetValue("user", "blagajna");
xch.SetValue("password", "lozinka");
xch.SetValue("edatabase", "mjenjacnica");
xch.SetValue("FiskOib", "12345678903");
xch.SetValue("FiskOznPros", "MJ1");
xch.SetValue("Blagajna", 1, RegistryValueKind.DWord);
xch.SetValue("bSustavPdv", 1, RegistryValueKind.DWord);
xch.Close();
