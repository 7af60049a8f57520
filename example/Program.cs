// Does the Sitecore scheduler's part and no more: makes the root item, runs the task once at start
// and again for each line read on standard input, and prints the item tree after each run.
// Usage: ContentHubPCM.Example <Uri String> <Graph QL Token> <Asset Url Prefix>
using System;
using ContentHubPCM;
using Sitecore.Data.Items;
using Sitecore.Tasks;

if (args.Length != 3)
{
    Console.Error.WriteLine("Usage: ContentHubPCM.Example <Uri String> <Graph QL Token> <Asset Url Prefix>");
    return 2;
}

var root = new Item("Products");
root.Fields["Uri String"].Value = args[0];
root.Fields["Graph QL Token"].Value = args[1];
root.Fields["Asset Url Prefix"].Value = args[2];
var command = new CommandItem(new Item("Import Product Families And Products From Content Hub"));
var schedule = new ScheduleItem(new Item("Import From Content Hub"));
var task = new ImportProductFamiliesAndProductsFromContentHub();

do
{
    task.Execute(new[] {root}, command, schedule);
    Console.WriteLine("Items below " + root.Name + " " + root.ID + ":");
    foreach (var child in root.GetChildren())
        Print(child, "  ");
    Console.WriteLine("Press Enter to run the task again; end the input to stop.");
} while (Console.ReadLine() != null);

return 0;

static void Print(Item item, string indent)
{
    Console.WriteLine(indent + item.Name + " " + item.ID);
    foreach (var field in item.Fields)
        Console.WriteLine(indent + "  " + field.Name + ": " + field.Value);
    foreach (var child in item.GetChildren())
        Print(child, indent + "  ");
}
