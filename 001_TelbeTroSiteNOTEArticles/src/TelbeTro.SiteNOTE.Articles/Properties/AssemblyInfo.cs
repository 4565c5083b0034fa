using TelbeTro.SiteNOTE.Articles.Classes;

// Declares the module to SiteNote, which loads it at application start.
[assembly: SiteNoteModule(Type = typeof(ArticlesModule))]
