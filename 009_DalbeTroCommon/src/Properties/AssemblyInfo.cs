using Xamarin.Forms.Xaml;

// Every page and view of this assembly is compiled by XamlC at build time.
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
