// The SDK generates the other assembly attributes; log4net reads its settings from the app's .config.
[assembly: log4net.Config.XmlConfigurator(Watch = false)]
