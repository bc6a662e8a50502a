// Starts the plugin services as the application does, on the stand-in host, and prints what a
// plugin sees of the current project's layer group.
using System;
using System.IO;
using Rendario.Applications.Perseus.Host;
using Rendario.Applications.Perseus.Plugin.Interfaces;
using Rendario.Applications.Perseus.Plugin.Services;
using Rendario.Applications.Perseus.Project;

var application = new HostApplication();
// The project is set before the services start, with its files located in the system temp folder.
application.ProjectManager.CurrentProject = new PerseusProject { DisplayName = "Example", FileSystemLocation = Path.GetTempPath() };
var group = new LayerGroup { DisplayName = "Sample" };
// The project TileLayer constructor fills every cell, so this 3 by 2 layer starts with 6 tiles.
group.Layers.Add(new TileLayer(3, 2) { DisplayName = "Overview" });
group.Layers.Add(new AnnotationLayer { DisplayName = "Marks" });
group.Layers.Add(new HolderLayer { DisplayName = "Holder" });

var adapters = new Adapters(application);
// Initialize is called on this instance before the static CreateAdapter below makes the group's
// view.
adapters.Initialize();

var groupView = Adapters.CreateAdapter(group);
Console.WriteLine($"Layer group {groupView.DisplayName}:");
foreach (var layer in groupView.Layers)
{
    if (layer is ITileLayer tileLayer)
    {
        Console.WriteLine($"  {layer.DisplayName}: tile layer, {tileLayer.Columns} columns, {tileLayer.Rows} rows, {tileLayer.CountTiles()} tiles");
    }
    else
    {
        // Layers other than tile layers are labelled annotation layer or plain layer by whether
        // they implement IAnnotationLayer.
        Console.WriteLine($"  {layer.DisplayName}: {(layer is IAnnotationLayer ? "annotation layer" : "layer")}");
    }
}
