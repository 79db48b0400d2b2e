// The tests read state that the stand-ins keep internal (a slot's colour and attachment), as a screen would show it.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
