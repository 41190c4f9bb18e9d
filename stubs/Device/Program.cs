// Stand-in for the phone: starts the app as Android's launcher does, then shows the screen as text
// after each input line read from standard input (see README for the lines).
var phone = new Device.Phone();
Console.WriteLine(phone.Start());
string line;
while (phone.IsRunning && (line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    Console.WriteLine(phone.Input(line));
}
