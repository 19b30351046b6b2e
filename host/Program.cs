// The start: loads the scene and plays it from the commands on standard input (see README.md).
var game = new Game();
for (string line; (line = System.Console.ReadLine()) != null;) game.Run(line);
