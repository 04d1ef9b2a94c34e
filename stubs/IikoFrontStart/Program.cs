// Stands in for iikoFront starting the SailPlay plug-in: it lays out the plug-in's config where iikoFront keeps it,
// starts the host (the stand-in's Terminal), creates the plug-in's EntryPoint as iikoFront does once its own licence
// check has passed, and plays one shift. Products: Name:Price[:Amount] ..., e.g. Coffee:150:2 Croissant:120:1
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Resto.Front.Api.Host;

internal static class Program
{
    private static int failed;

    private static int Main(string[] args)
    {
        var items = (args.Length > 0 ? args : new[] { "Coffee:150:2", "Croissant:120:1" }).Select(arg =>
        {
            var parts = arg.Split(':');
            return (parts[0], decimal.Parse(parts[1], CultureInfo.InvariantCulture), parts.Length > 2 ? decimal.Parse(parts[2], CultureInfo.InvariantCulture) : 1m);
        }).ToArray();

        const string config = "Plugins/Resto.Front.Api.SailPlayPlugin/config.json";
        var shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, config);
        var laidOut = !File.Exists(config);
        if (laidOut)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            File.Copy(shipped, config);
        }
        Console.WriteLine($"== Plug-in config {(laidOut ? "laid out" : "kept")}: {Path.GetFullPath(config)}");

        var terminal = new Terminal().Seed();
        Plugin.EntryPoint plugin = null;
        Step("Start the plug-in", () => { plugin = new Plugin.EntryPoint(); return "EntryPoint created"; });
        Step("Open the cafe session", () => { terminal.OpenCafeSession(); return "opened"; });
        Order order = null;
        Step("Create the order", () => $"order {(order = terminal.CreateOrder(items)).Number}: {string.Join(", ", items.Select(i => $"{i.Item1} {i.Item2} x {i.Item3}"))}, sum {order.ResultSum}");
        Step("Navigate to the payment screen", () => terminal.NavigateToPaymentScreen(order.Id) ? $"payment screen reached, sum {order.ResultSum}, payments: {order.Payments.Count}" : "cancelled by the plug-in");
        Step("Close the order", () => { terminal.CloseOrder(order.Id); return $"order {order.Number} {order.Status}"; });
        Step("Storn the order", () => { terminal.StornOrder(order.Id); return $"order {order.Number} {order.Status}"; });
        Step("Close the cafe session", () => { terminal.CloseCafeSession(); return "closed"; });
        Step("Dispose the plug-in", () => { plugin?.Dispose(); return "disposed"; });

        Console.WriteLine($"== Shift done: {terminal.Log.Lines.Count(l => l.StartsWith("ERROR"))} error line(s) in iikoFront's log, "
            + $"{terminal.OperatorNotifications.Count} notification(s) and {terminal.OperatorErrors.Count} error message(s) to the operator.");
        return failed;
    }

    private static void Step(string name, Func<string> step)
    {
        Console.WriteLine($"== {name}");
        try
        {
            Console.WriteLine($"== {name}: {step()}");
        }
        catch (Exception e)
        {
            failed = 1;
            Console.WriteLine($"== {name}: failed: {e}");
        }
    }
}
