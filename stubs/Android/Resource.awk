# Stand-in for the Xamarin.Android resource step: turns aapt's R.txt into LanriRel.Resource.
BEGIN { print "namespace LanriRel\n{\n    public partial class Resource\n    {" }
$1 == "int" {
    if ($2 != type) { if (type != "") print "        }"; type = $2; print "        public static class " toupper(substr(type, 1, 1)) substr(type, 2) "\n        {" }
    print "            public const int " $3 " = " $4 ";"
}
END { if (type != "") print "        }"; print "    }\n}" }
