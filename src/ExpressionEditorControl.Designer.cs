namespace LANNOLOR.Amelia.Tools.ExpressionEditor
{
    partial class ExpressionEditorControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBoxCondition;
        private System.Windows.Forms.Label labelErrorList;
        private System.Windows.Forms.ListBox listBoxErrors;
        private System.Windows.Forms.Label labelFunction;
        private System.Windows.Forms.Label labelOperators;
        private System.Windows.Forms.Label labelVariables;
        private System.Windows.Forms.Label labelExpressionType;
        private System.Windows.Forms.GroupBox groupBoxHistory;
        private System.Windows.Forms.Button buttonSaveHistory;
        private System.Windows.Forms.Button buttonOpenHistory;
        private System.Windows.Forms.ComboBox comboBoxHistory;
        private DevExpress.XtraRichEdit.RichEditControl richEditControlExpression;
        private System.Windows.Forms.Label labelPosition;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxEditOperators;
        private DevExpress.XtraEditors.LookUpEdit lookUpEditVariables;
        private DevExpress.XtraEditors.LookUpEdit lookUpEditFunction;
        private DevExpress.Utils.ToolTipController toolTipController1;
        private System.Windows.Forms.Label labelDomains;
        private DevExpress.XtraEditors.TreeListLookUpEdit treeListLookUpEditDomains;
        private DevExpress.XtraTreeList.TreeList treeListLookUpEdit1TreeList;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBoxCondition = new System.Windows.Forms.GroupBox();
            this.labelDomains = new System.Windows.Forms.Label();
            this.treeListLookUpEditDomains = new DevExpress.XtraEditors.TreeListLookUpEdit();
            this.treeListLookUpEdit1TreeList = new DevExpress.XtraTreeList.TreeList();
            this.lookUpEditFunction = new DevExpress.XtraEditors.LookUpEdit();
            this.lookUpEditVariables = new DevExpress.XtraEditors.LookUpEdit();
            this.comboBoxEditOperators = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelPosition = new System.Windows.Forms.Label();
            this.richEditControlExpression = new DevExpress.XtraRichEdit.RichEditControl();
            this.labelExpressionType = new System.Windows.Forms.Label();
            this.labelErrorList = new System.Windows.Forms.Label();
            this.listBoxErrors = new System.Windows.Forms.ListBox();
            this.labelFunction = new System.Windows.Forms.Label();
            this.labelOperators = new System.Windows.Forms.Label();
            this.labelVariables = new System.Windows.Forms.Label();
            this.groupBoxHistory = new System.Windows.Forms.GroupBox();
            this.buttonSaveHistory = new System.Windows.Forms.Button();
            this.buttonOpenHistory = new System.Windows.Forms.Button();
            this.comboBoxHistory = new System.Windows.Forms.ComboBox();
            this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
            this.groupBoxCondition.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListLookUpEditDomains.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeListLookUpEdit1TreeList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditFunction.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditVariables.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEditOperators.Properties)).BeginInit();
            this.groupBoxHistory.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxCondition
            // 
            this.groupBoxCondition.Controls.Add(this.labelDomains);
            this.groupBoxCondition.Controls.Add(this.treeListLookUpEditDomains);
            this.groupBoxCondition.Controls.Add(this.lookUpEditFunction);
            this.groupBoxCondition.Controls.Add(this.lookUpEditVariables);
            this.groupBoxCondition.Controls.Add(this.comboBoxEditOperators);
            this.groupBoxCondition.Controls.Add(this.labelPosition);
            this.groupBoxCondition.Controls.Add(this.richEditControlExpression);
            this.groupBoxCondition.Controls.Add(this.labelExpressionType);
            this.groupBoxCondition.Controls.Add(this.labelErrorList);
            this.groupBoxCondition.Controls.Add(this.listBoxErrors);
            this.groupBoxCondition.Controls.Add(this.labelFunction);
            this.groupBoxCondition.Controls.Add(this.labelOperators);
            this.groupBoxCondition.Controls.Add(this.labelVariables);
            this.groupBoxCondition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxCondition.Location = new System.Drawing.Point(0, 53);
            this.groupBoxCondition.Name = "groupBoxCondition";
            this.groupBoxCondition.Size = new System.Drawing.Size(699, 292);
            this.groupBoxCondition.TabIndex = 4;
            this.groupBoxCondition.TabStop = false;
            this.groupBoxCondition.Text = "Expression";
            // 
            // labelDomains
            // 
            this.labelDomains.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDomains.AutoSize = true;
            this.labelDomains.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelDomains.Location = new System.Drawing.Point(452, 22);
            this.labelDomains.Name = "labelDomains";
            this.labelDomains.Size = new System.Drawing.Size(51, 13);
            this.labelDomains.TabIndex = 30;
            this.labelDomains.Text = "Domains:";
            // 
            // treeListLookUpEditDomains
            // 
            this.treeListLookUpEditDomains.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.treeListLookUpEditDomains.EditValue = "";
            this.treeListLookUpEditDomains.Location = new System.Drawing.Point(538, 19);
            this.treeListLookUpEditDomains.Name = "treeListLookUpEditDomains";
            this.treeListLookUpEditDomains.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.treeListLookUpEditDomains.Properties.TreeList = this.treeListLookUpEdit1TreeList;
            this.treeListLookUpEditDomains.Size = new System.Drawing.Size(155, 20);
            this.treeListLookUpEditDomains.TabIndex = 29;
            // 
            // treeListLookUpEdit1TreeList
            // 
            this.treeListLookUpEdit1TreeList.Location = new System.Drawing.Point(0, 0);
            this.treeListLookUpEdit1TreeList.Name = "treeListLookUpEdit1TreeList";
            this.treeListLookUpEdit1TreeList.OptionsBehavior.EnableFiltering = true;
            this.treeListLookUpEdit1TreeList.OptionsView.ShowIndentAsRowStyle = true;
            this.treeListLookUpEdit1TreeList.Size = new System.Drawing.Size(400, 200);
            this.treeListLookUpEdit1TreeList.TabIndex = 0;
            // 
            // lookUpEditFunction
            // 
            this.lookUpEditFunction.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lookUpEditFunction.Location = new System.Drawing.Point(80, 46);
            this.lookUpEditFunction.Margin = new System.Windows.Forms.Padding(2);
            this.lookUpEditFunction.Name = "lookUpEditFunction";
            this.lookUpEditFunction.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lookUpEditFunction.Properties.ShowHeader = false;
            this.lookUpEditFunction.Properties.ValidateOnEnterKey = true;
            this.lookUpEditFunction.Size = new System.Drawing.Size(348, 20);
            this.lookUpEditFunction.TabIndex = 28;
            this.lookUpEditFunction.Closed += new DevExpress.XtraEditors.Controls.ClosedEventHandler(this.LookUpEditFunction_Closed);
            // 
            // lookUpEditVariables
            // 
            this.lookUpEditVariables.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lookUpEditVariables.Location = new System.Drawing.Point(80, 21);
            this.lookUpEditVariables.Margin = new System.Windows.Forms.Padding(2);
            this.lookUpEditVariables.Name = "lookUpEditVariables";
            this.lookUpEditVariables.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lookUpEditVariables.Properties.ShowFooter = false;
            this.lookUpEditVariables.Properties.ShowHeader = false;
            this.lookUpEditVariables.Properties.ValidateOnEnterKey = true;
            this.lookUpEditVariables.Size = new System.Drawing.Size(348, 20);
            this.lookUpEditVariables.TabIndex = 27;
            this.lookUpEditVariables.Closed += new DevExpress.XtraEditors.Controls.ClosedEventHandler(this.LookUpEditVariables_Closed);
            // 
            // comboBoxEditOperators
            // 
            this.comboBoxEditOperators.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxEditOperators.Location = new System.Drawing.Point(538, 46);
            this.comboBoxEditOperators.Margin = new System.Windows.Forms.Padding(2);
            this.comboBoxEditOperators.Name = "comboBoxEditOperators";
            this.comboBoxEditOperators.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxEditOperators.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.comboBoxEditOperators.Properties.ValidateOnEnterKey = true;
            this.comboBoxEditOperators.Size = new System.Drawing.Size(155, 20);
            this.comboBoxEditOperators.TabIndex = 26;
            this.comboBoxEditOperators.Closed += new DevExpress.XtraEditors.Controls.ClosedEventHandler(this.ComboBoxEditOperators_Closed);
            this.comboBoxEditOperators.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ComboBoxEdit_PreviewKeyDown);
            // 
            // labelPosition
            // 
            this.labelPosition.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelPosition.AutoSize = true;
            this.labelPosition.Enabled = false;
            this.labelPosition.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelPosition.Location = new System.Drawing.Point(452, 73);
            this.labelPosition.Name = "labelPosition";
            this.labelPosition.Size = new System.Drawing.Size(47, 13);
            this.labelPosition.TabIndex = 24;
            this.labelPosition.Text = "Position:";
            // 
            // richEditControlExpression
            // 
            this.richEditControlExpression.AcceptsReturn = false;
            this.richEditControlExpression.AcceptsTab = false;
            this.richEditControlExpression.ActiveViewType = DevExpress.XtraRichEdit.RichEditViewType.Simple;
            this.richEditControlExpression.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richEditControlExpression.EnableToolTips = true;
            this.richEditControlExpression.Location = new System.Drawing.Point(6, 91);
            this.richEditControlExpression.Name = "richEditControlExpression";
            this.richEditControlExpression.Options.HorizontalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Hidden;
            this.richEditControlExpression.Options.VerticalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Hidden;
            this.richEditControlExpression.Size = new System.Drawing.Size(687, 94);
            this.richEditControlExpression.TabIndex = 23;
            this.richEditControlExpression.RtfTextChanged += new System.EventHandler(this.RichEditControlExpression_RtfTextChanged);
            this.richEditControlExpression.MouseMove += new System.Windows.Forms.MouseEventHandler(this.RichEditControlExpression_MouseMove);
            // 
            // labelExpressionType
            // 
            this.labelExpressionType.AutoSize = true;
            this.labelExpressionType.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelExpressionType.Location = new System.Drawing.Point(6, 73);
            this.labelExpressionType.Name = "labelExpressionType";
            this.labelExpressionType.Size = new System.Drawing.Size(72, 13);
            this.labelExpressionType.TabIndex = 22;
            this.labelExpressionType.Text = "Return type is";
            // 
            // labelErrorList
            // 
            this.labelErrorList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelErrorList.AutoSize = true;
            this.labelErrorList.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelErrorList.Location = new System.Drawing.Point(6, 188);
            this.labelErrorList.Name = "labelErrorList";
            this.labelErrorList.Size = new System.Drawing.Size(47, 13);
            this.labelErrorList.TabIndex = 21;
            this.labelErrorList.Text = "Error list:";
            // 
            // listBoxErrors
            // 
            this.listBoxErrors.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxErrors.FormattingEnabled = true;
            this.listBoxErrors.HorizontalScrollbar = true;
            this.listBoxErrors.Location = new System.Drawing.Point(6, 206);
            this.listBoxErrors.Name = "listBoxErrors";
            this.listBoxErrors.Size = new System.Drawing.Size(687, 82);
            this.listBoxErrors.TabIndex = 19;
            // 
            // labelFunction
            // 
            this.labelFunction.AutoSize = true;
            this.labelFunction.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelFunction.Location = new System.Drawing.Point(6, 49);
            this.labelFunction.Name = "labelFunction";
            this.labelFunction.Size = new System.Drawing.Size(56, 13);
            this.labelFunction.TabIndex = 17;
            this.labelFunction.Text = "Functions:";
            // 
            // labelOperators
            // 
            this.labelOperators.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelOperators.AutoSize = true;
            this.labelOperators.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelOperators.Location = new System.Drawing.Point(452, 49);
            this.labelOperators.Name = "labelOperators";
            this.labelOperators.Size = new System.Drawing.Size(56, 13);
            this.labelOperators.TabIndex = 13;
            this.labelOperators.Text = "Operators:";
            // 
            // labelVariables
            // 
            this.labelVariables.AutoSize = true;
            this.labelVariables.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelVariables.Location = new System.Drawing.Point(6, 22);
            this.labelVariables.Name = "labelVariables";
            this.labelVariables.Size = new System.Drawing.Size(53, 13);
            this.labelVariables.TabIndex = 10;
            this.labelVariables.Text = "Variables:";
            // 
            // groupBoxHistory
            // 
            this.groupBoxHistory.Controls.Add(this.buttonSaveHistory);
            this.groupBoxHistory.Controls.Add(this.buttonOpenHistory);
            this.groupBoxHistory.Controls.Add(this.comboBoxHistory);
            this.groupBoxHistory.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBoxHistory.Location = new System.Drawing.Point(0, 0);
            this.groupBoxHistory.Margin = new System.Windows.Forms.Padding(2);
            this.groupBoxHistory.Name = "groupBoxHistory";
            this.groupBoxHistory.Padding = new System.Windows.Forms.Padding(2);
            this.groupBoxHistory.Size = new System.Drawing.Size(699, 53);
            this.groupBoxHistory.TabIndex = 5;
            this.groupBoxHistory.TabStop = false;
            this.groupBoxHistory.Text = "History";
            // 
            // buttonSaveHistory
            // 
            this.buttonSaveHistory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSaveHistory.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonSaveHistory.Location = new System.Drawing.Point(537, 16);
            this.buttonSaveHistory.Name = "buttonSaveHistory";
            this.buttonSaveHistory.Size = new System.Drawing.Size(75, 23);
            this.buttonSaveHistory.TabIndex = 24;
            this.buttonSaveHistory.Text = "Save";
            this.buttonSaveHistory.UseVisualStyleBackColor = true;
            this.buttonSaveHistory.Click += new System.EventHandler(this.ButtonSaveHistory_Click);
            // 
            // buttonOpenHistory
            // 
            this.buttonOpenHistory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOpenHistory.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonOpenHistory.Location = new System.Drawing.Point(618, 16);
            this.buttonOpenHistory.Name = "buttonOpenHistory";
            this.buttonOpenHistory.Size = new System.Drawing.Size(75, 23);
            this.buttonOpenHistory.TabIndex = 23;
            this.buttonOpenHistory.Text = "Open";
            this.buttonOpenHistory.UseVisualStyleBackColor = true;
            this.buttonOpenHistory.Click += new System.EventHandler(this.ButtonOpenHistory_Click);
            // 
            // comboBoxHistory
            // 
            this.comboBoxHistory.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxHistory.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.comboBoxHistory.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.comboBoxHistory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxHistory.Location = new System.Drawing.Point(6, 18);
            this.comboBoxHistory.Name = "comboBoxHistory";
            this.comboBoxHistory.Size = new System.Drawing.Size(525, 21);
            this.comboBoxHistory.Sorted = true;
            this.comboBoxHistory.TabIndex = 23;
            this.comboBoxHistory.SelectionChangeCommitted += new System.EventHandler(this.ComboBoxHistory_SelectionChangeCommitted);
            // 
            // toolTipController1
            // 
            this.toolTipController1.ReshowDelay = 500;
            // 
            // ExpressionEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(650, 340);
            this.Controls.Add(this.groupBoxCondition);
            this.Controls.Add(this.groupBoxHistory);
            this.Name = "ExpressionEditorControl";
            this.Size = new System.Drawing.Size(699, 345);
            this.groupBoxCondition.ResumeLayout(false);
            this.groupBoxCondition.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListLookUpEditDomains.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeListLookUpEdit1TreeList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditFunction.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditVariables.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEditOperators.Properties)).EndInit();
            this.groupBoxHistory.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
