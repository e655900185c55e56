/*
 * Checks SPForm from Utilities in two ways. It reads an XML template whose expressions compute,
 * require and validate fields. It builds a form from an IFormDestination's field list and writes
 * the values back.
 */
using System;
using System.Linq;
using Utilities;

namespace QRMobile.Tests
{
    public class SPFormTests
    {
        /// <summary>
        /// $(name) reads another field's value and .gt. compares. eval makes total a computed
        /// field, and required can be an expression.
        /// </summary>
        const string Template = @"<form xmlns=""http://www.zenmeto.com/forms/"" title=""Leave"" key=""leave"">
  <fields>
    <field name=""days"" title=""Days"" type=""Integer"" required=""true"" validation-rule=""{$(value) .gt. 0}"" error-text=""Days must be positive"" />
    <field name=""rate"" title=""Rate"" type=""Double"" required=""true"" default=""100"" />
    <field name=""total"" title=""Total"" type=""Double"" required=""false"" eval=""{$(days) * $(rate)}"" />
    <field name=""reason"" title=""Reason"" type=""Text"" required=""{$(days) .gt. 10}"" />
  </fields>
</form>";

        [Fact]
        public void Form_rules_recompute_dependent_fields_and_reject_bad_values()
        {
            var form = new SPForm(Template);
            Assert.Equal("Leave", form.Title);
            Assert.Equal(4, form.Fields.Count);

            // 3 days at the default rate of 100 gives a total of 300, held as a double.
            form["days"].Value = 3;
            Assert.Equal(300d, form["total"].Value);
            // A field with eval is read-only.
            Assert.True(form["total"].IsReadOnly);
            Assert.False(form["reason"].IsRequired);

            // 12 is more than 10, so Reason becomes required, and the total is recomputed to 1200.
            form["days"].Value = 12;
            Assert.Equal(1200d, form["total"].Value);
            Assert.True(form["reason"].IsRequired);

            // -2 fails the validation rule, and the exception message is the field's error-text.
            var bad = Assert.ThrowsAny<Exception>(() => form["days"].Value = -2);
            Assert.Equal("Days must be positive", bad.Message);
            // Rate is required, so null is refused.
            Assert.ThrowsAny<Exception>(() => form["rate"].Value = null);
        }

        [Fact]
        public void New_form_from_the_template_lists_the_destination_fields()
        {
            var dest = new ListDestination();
            // Built from a title, a key and a destination, the form takes its fields from the
            // destination's Fields in order.
            var form = new SPForm("Claim", "claim", dest);
            Assert.Equal(new[] { "name", "amount" }, form.Fields.Select(f => f.Name));
            // RefreshTemplate rebuilds the template XML from the form, including its title.
            var xml = form.RefreshTemplate().ToString();
            Assert.Contains("title=\"Claim\"", xml);

            form["name"].Value = "Ravi";
            form["amount"].Value = "250";
            // The name field is stored upper-cased, while the amount keeps its string "250".
            form.SaveToDestination(dest);
            Assert.Equal("RAVI", dest.GetValue("name"));
            Assert.Equal("250", dest.GetValue("amount"));
        }

        /// <summary>
        /// Holds values in memory for the two fields. Its Save methods write nothing.
        /// </summary>
        class ListDestination : IFormDestination
        {
            readonly System.Collections.Generic.Dictionary<string, object> _values = new System.Collections.Generic.Dictionary<string, object>();
            public System.Collections.Generic.IReadOnlyCollection<(string Name, string UserName)> Fields { get; } = new[] { ("name", "Name"), ("amount", "Amount") };
            public bool HasField(string name) => Fields.Any(f => f.Name == name);
            public object GetValue(string name) => _values.TryGetValue(name, out var v) ? v : null;
            public void SetValue(string name, object value) => _values[name] = value;
            public byte[] Save() => new byte[0];
            public void Save(System.IO.Stream stream) { }
        }
    }
}
