<?xml version="1.0" encoding="utf-8"?>
<!--
	Plain HTML report of a case, for the report wizard (File > Report). The wizard lists each .xslt under a type
	folder of the Options' reports folder (StartupPath\Schemes\html, with Plain.dio beside it) and the report takes
	the folder's name as its extension. Model.ReportTo serializes the case tree (XmlSerializer of Node) and
	transforms it with this file:
	  /Node                      the root; @ProductName is the program's name; DataEntity/Link is the name of the
	                             files folder ("<report>.html Files") that holds the binaries, pictures, RTF texts
	                             and attachments, each named by its Value's Link (binaries also as Link + ".txt")
	  Node/Title, Node/Nodes     a node's title and its children
	  Node/Property/DataEntity   the node's properties: a GridValue of Name/Value rows
	  Node/DataEntity            its data: xsi:type Value (Type, Link, Hash) or GridValue (Columns, Rows/Row/Values)
	  top-level nodes whose DataEntity is CaseInfo, Bookmark or AttachmentContainer: the case information, the
	  bookmarks and the attachments that ReportTo adds for the report.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" exclude-result-prefixes="xsi">
	<xsl:output method="html" encoding="utf-8" indent="yes"/>

	<xsl:variable name="files" select="/Node/DataEntity/Link"/>

	<xsl:template match="/Node">
		<html>
			<head>
				<title><xsl:value-of select="@ProductName"/> report</title>
				<style type="text/css">
					body { font-family: sans-serif; font-size: 10pt; }
					ul { list-style-type: none; padding-left: 1.5em; }
					.title { font-weight: bold; }
					.text { white-space: pre-wrap; font-family: monospace; }
					.hash { color: #666666; font-size: 8pt; }
					table { border-collapse: collapse; margin: 0.3em 0; }
					th, td { border: 1px solid #999999; padding: 2px 6px; text-align: left; vertical-align: top; }
					th { background-color: #eeeeee; }
					img { max-width: 320px; max-height: 240px; }
				</style>
			</head>
			<body>
				<h1><xsl:value-of select="@ProductName"/> report</h1>
				<xsl:apply-templates select="Nodes/Node/DataEntity[@xsi:type='CaseInfo'][GridValue]"/>
				<h2>Data</h2>
				<ul>
					<xsl:apply-templates select="Nodes/Node[not(DataEntity[@xsi:type='CaseInfo' or @xsi:type='Bookmark' or @xsi:type='AttachmentContainer'])][Title != '' or DataEntity or Nodes/Node]"/>
				</ul>
				<xsl:apply-templates select="Nodes/Node/DataEntity[@xsi:type='Bookmark'][Nodes/Bookmark]"/>
				<xsl:apply-templates select="Nodes/Node/DataEntity[@xsi:type='AttachmentContainer'][Attachment]"/>
			</body>
		</html>
	</xsl:template>

	<!-- A node of the tree: its title, properties, data and children. Nodes with no title, data or children (the
	     acquisition results that the wizard adds for the report, whose entity the report's copy of the tree drops)
	     are left out. -->
	<xsl:template match="Node">
		<li>
			<span class="title"><xsl:value-of select="Title"/></span>
			<xsl:apply-templates select="Property/DataEntity[@xsi:type='GridValue']" mode="properties"/>
			<xsl:apply-templates select="DataEntity[@xsi:type='Value']" mode="data"/>
			<xsl:apply-templates select="DataEntity[@xsi:type='GridValue']" mode="grid"/>
			<xsl:if test="Nodes/Node[Title != '' or DataEntity or Nodes/Node]">
				<ul>
					<xsl:apply-templates select="Nodes/Node[Title != '' or DataEntity or Nodes/Node]"/>
				</ul>
			</xsl:if>
		</li>
	</xsl:template>

	<!-- Properties: one row per property, its name as the row's header; the "[internal]" ones, which the program
	     never shows, are left out. -->
	<xsl:template match="*" mode="properties">
		<table>
			<xsl:for-each select="Rows/Row[not(starts-with(Values/Value[1]/Link, '[internal]'))]">
				<tr>
					<th><xsl:value-of select="Values/Value[1]/Link"/></th>
					<xsl:for-each select="Values/Value[position() &gt; 1]">
						<td><xsl:apply-templates select="." mode="value"/></td>
					</xsl:for-each>
				</tr>
			</xsl:for-each>
		</table>
	</xsl:template>

	<!-- A table: its column titles, then its rows. -->
	<xsl:template match="*" mode="grid">
		<table>
			<tr>
				<xsl:for-each select="Columns/Column">
					<th><xsl:value-of select="Title"/></th>
				</xsl:for-each>
			</tr>
			<xsl:for-each select="Rows/Row">
				<tr>
					<xsl:for-each select="Values/Value">
						<td><xsl:apply-templates select="." mode="value"/></td>
					</xsl:for-each>
				</tr>
			</xsl:for-each>
		</table>
	</xsl:template>

	<!-- A node's own value: a text in full, a file by its link, with its hashes. -->
	<xsl:template match="*" mode="data">
		<div>
			<xsl:choose>
				<xsl:when test="Type='Image' or Type='Binary' or Type='Sound' or Type='RtfText'">
					<xsl:apply-templates select="." mode="value"/>
				</xsl:when>
				<xsl:otherwise>
					<div class="text"><xsl:value-of select="Link"/></div>
				</xsl:otherwise>
			</xsl:choose>
			<xsl:if test="Hash/MD5 or Hash/SHA1">
				<div class="hash">MD5: <xsl:value-of select="Hash/MD5"/>, SHA1: <xsl:value-of select="Hash/SHA1"/></div>
			</xsl:if>
		</div>
	</xsl:template>

	<!-- A value: ReportTo wrote pictures, binaries and sounds (with a ".txt" copy) and RTF texts to the files
	     folder under the name in Link; any other type holds its text in Link. -->
	<xsl:template match="*" mode="value">
		<xsl:variable name="href">
			<xsl:call-template name="url">
				<xsl:with-param name="s" select="concat($files, '/', Link)"/>
			</xsl:call-template>
		</xsl:variable>
		<xsl:choose>
			<xsl:when test="Type='Image'">
				<a href="{$href}"><img src="{$href}" alt="{Link}"/></a>
			</xsl:when>
			<xsl:when test="Type='Binary' or Type='Sound'">
				<a href="{$href}"><xsl:value-of select="Link"/></a>
				<xsl:text> (</xsl:text><a href="{$href}.txt">text</a><xsl:text>)</xsl:text>
			</xsl:when>
			<xsl:when test="Type='RtfText'">
				<a href="{$href}"><xsl:value-of select="Link"/></a>
			</xsl:when>
			<xsl:otherwise>
				<xsl:value-of select="Link"/>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="DataEntity[@xsi:type='CaseInfo']">
		<h2>Case information</h2>
		<xsl:apply-templates select="GridValue" mode="properties"/>
	</xsl:template>

	<xsl:template match="DataEntity[@xsi:type='Bookmark']">
		<h2><xsl:value-of select="Title"/></h2>
		<ul>
			<xsl:apply-templates select="Nodes/Bookmark"/>
		</ul>
	</xsl:template>

	<!-- A bookmark: its title, the title of the node it marks, its Name/Value details and the bookmarks under it. -->
	<xsl:template match="Bookmark">
		<li>
			<span class="title"><xsl:value-of select="Title"/></span>
			<xsl:if test="Node/Title">
				<xsl:text> (</xsl:text><xsl:value-of select="Node/Title"/><xsl:text>)</xsl:text>
			</xsl:if>
			<xsl:apply-templates select="GridValue" mode="properties"/>
			<xsl:if test="Nodes/Bookmark">
				<ul>
					<xsl:apply-templates select="Nodes/Bookmark"/>
				</ul>
			</xsl:if>
		</li>
	</xsl:template>

	<xsl:template match="DataEntity[@xsi:type='AttachmentContainer']">
		<h2>Attachments</h2>
		<ul>
			<xsl:for-each select="Attachment">
				<li>
					<a>
						<xsl:attribute name="href">
							<xsl:call-template name="url">
								<xsl:with-param name="s" select="concat($files, '/', UniqueFileName)"/>
							</xsl:call-template>
						</xsl:attribute>
						<xsl:value-of select="FileName"/>
					</a>
					<xsl:apply-templates select="GridValue" mode="properties"/>
				</li>
			</xsl:for-each>
		</ul>
	</xsl:template>

	<!-- A relative link to a file: '%', ' ' and '#' in the names are escaped. -->
	<xsl:template name="url">
		<xsl:param name="s"/>
		<xsl:if test="$s != ''">
			<xsl:variable name="c" select="substring($s, 1, 1)"/>
			<xsl:choose>
				<xsl:when test="$c = '%'">%25</xsl:when>
				<xsl:when test="$c = ' '">%20</xsl:when>
				<xsl:when test="$c = '#'">%23</xsl:when>
				<xsl:otherwise><xsl:value-of select="$c"/></xsl:otherwise>
			</xsl:choose>
			<xsl:call-template name="url">
				<xsl:with-param name="s" select="substring($s, 2)"/>
			</xsl:call-template>
		</xsl:if>
	</xsl:template>
</xsl:stylesheet>
